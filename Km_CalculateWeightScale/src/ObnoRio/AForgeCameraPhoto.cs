/*
 * Grabs a frame from an OpenCvCamera, crops it and saves it as a JPEG. Callers check for a device
 * with IsVideoDevices, open it with InitCamera, call PhotoGraph, then release it with
 * CloseConnect. PhotoGraph writes to the shared static path AIImageFileName and keeps IsReady
 * false until the file is saved, so other code can poll IsReady.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Km_CalculateWeightScale.ObnoRio
{
    public class AForgeCameraPhoto
    {
        public AForgeCameraPhoto()
        {
        }

        public static string AIImageFileName = "";

        public static bool IsReady = false;

        /// <summary>
        /// 检测摄像头设备
        /// </summary>
        /// <param name="camera"></param>
        /// <returns></returns>
        public static bool IsVideoDevices(OpenCvCamera camera)
        {
            try
            {
                // The new camera here is local only, because the parameter is not passed by ref.
                if(camera == null)
                {
                    camera = new OpenCvCamera();
                }

                if (camera.GetCameraList().Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Km_ScaleLog.WriteLog("检测摄像头设备失败！" + ex.Message, "", null);
                return false;
            }
        }

        public static void InitCamera(ref OpenCvCamera camera)
        {
            if(camera == null)
            {
                camera = new OpenCvCamera();
            }

            camera.Start(0);
            camera.SetFrameSize(1024, 768);
            camera.SetFrameRate(10);
        }

        public static void CloseConnect(ref OpenCvCamera camera)
        {
            camera.Close();
            camera.Dispose();
            // Clearing the caller's reference lets a later InitCamera call create a fresh camera.
            camera = null;
        }

        public static void PhotoGraph(OpenCvCamera camera)
        {
            // If any later step throws, IsReady stays false, because it is set to true only after
            // the save.
            IsReady = false;
            Bitmap bmp1 = GetPhoto(camera);
            // Each crop setting is multiplied by 3 to get frame pixels. For example, CutX 100 and
            // CutWidth 200 give x 300 and width 600.
            Bitmap img = bmp1.Clone(new Rectangle(
                ObnoRioSetting.CutX * 3, 
                ObnoRioSetting.CutY * 3, 
                ObnoRioSetting.CutWidth * 3, 
                ObnoRioSetting.CutHeight * 3), 
                PixelFormat.Undefined);
            img.Save(AIImageFileName, ImageFormat.Jpeg);
            Km_ScaleLog.WriteLog("保存图片路径:" + AIImageFileName, "", null);
            IsReady = true;
        }

        public static Bitmap GetPhoto(OpenCvCamera camera)
        {
            if(camera.IsOpenCamera())
            {
                camera.GetFrameData();
                // Decodes the encoded frame bytes into a Bitmap.
                return (Bitmap)Bitmap.FromStream(new System.IO.MemoryStream(camera.GetFrameData()));
            }
            return null;
        }
    }


}
