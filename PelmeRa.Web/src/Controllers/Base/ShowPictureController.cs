/*
 * Returns an image as a Base64 string, chosen by fields of the posted body. When a mode of
 * "TempImages" is given, it reads the named file from the Upload folder under the application base
 * directory. When no mode is given, it loads the stored picture for an item id and resizes it, or
 * else loads the photo for a VIP id. The item path swaps in a placeholder GIF when nothing is
 * stored, then reads the picture's width and height to decide which edge to fix. Any other mode, a
 * missing file, or no item id and no VIP id gives an empty string.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Base
{
    public class ShowPictureController : ApiController
    {
        [HttpPost]
        public string PostImgData(dynamic obj)
        {
            // Stays null when no branch finds an image, so the method returns "" instead of Base64
            // data.
            byte[] imgData = null;
            string mode = obj.mode;
            string name = obj.Name;
            string itemId = obj.ItemNo;
            string vipId = obj.VipId;
            string size = obj.size;

            if (mode != null)
            {
                #region 显示临时图片
                if (mode == "TempImages")
                {
                    //从目录下读取
                    string fileName = name;
                    // GetFullPath resolves ".." segments, so the prefix check below sees the real
                    // target; a name of "..\web.config" resolves outside Upload and is never read.
                    string uploadDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload"));
                    string filePath = Path.GetFullPath(Path.Combine(uploadDir, fileName));
                    // The trailing separator keeps a sibling folder such as "UploadOld" from
                    // passing the StartsWith test, and the test ignores case.
                    string uploadPrefix = uploadDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    

                    if (filePath.StartsWith(uploadPrefix, StringComparison.OrdinalIgnoreCase) && File.Exists(filePath))
                    {

                        using (FileStream fs = File.OpenRead(filePath))
                        {
                            imgData = new byte[fs.Length];
                            fs.Read(imgData, 0, imgData.Length);
                        }

                    }

                } 
                #endregion
            }
            else
            {
                // A null item id becomes "" so the Length test below can run without a null check.
                var itemit = string.IsNullOrEmpty(itemId) ? "" : itemId;
                var viip = vipId;
                if (string.IsNullOrEmpty(size))
                {
                    // An empty size means "small"; any value other than "small" or "big" returns
                    // the picture at its original dimensions.
                    size = "small";
                }

                if (itemit.Length > 0)
                {
                    //在这里会涉及图片的分辨率 需要进行缩放的
                    imgData = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.BaseInfo.ItemPicBiz, PelmeRa.Model.BaseInfo.ItemPic>.Proxy.LoadPicture(itemit);

                    if (imgData == null)
                    {
                        imgData = ImageUtil.BitmapToBytes(new Bitmap(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content\\Images\\none_b.gif")));
                    }
                    // The width and height are read only to choose between a landscape and a
                    // portrait resize; the image is disposed before the resize runs.
                    int oldW, oldH;
                    using (System.Drawing.Image image = System.Drawing.Image.FromStream(new MemoryStream(imgData)))
                    {
                        oldW = image.Width;
                        oldH = image.Height;
                    }
                    
                    if (size == "small")
                    {
                        // A landscape picture gets a width of 108 with 0 for the height, keeping
                        // its aspect ratio; a portrait or square one (oldW <= oldH) gets a height
                        // of 110 in Custom mode.
                        if (oldW > oldH)
                        {
                            imgData = ZalvoRa.Core.ImageUtil.MakeThumNail(imgData, 108, 0,
                                ImageTrimMode.MaintainImageAspectRatio);
                        }
                        else
                        {
                            imgData = ZalvoRa.Core.ImageUtil.MakeThumNail(imgData, 0, 110, ImageTrimMode.Custom);
                        }
                    }
                    else if (size == "big")
                    {
                        // Follows the same rule as "small", with a width of 500 for landscape
                        // pictures and a height of 400 otherwise.
                        if (oldW > oldH)
                        {
                            imgData = ZalvoRa.Core.ImageUtil.MakeThumNail(imgData, 500, 0, ImageTrimMode.MaintainImageAspectRatio);
                        }
                        else
                        {
                            imgData = ZalvoRa.Core.ImageUtil.MakeThumNail(imgData, 0, 400, ImageTrimMode.Custom);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(viip))
                {
                    // A VIP photo is returned as stored, with no placeholder and no resizing, and
                    // only when no item id was sent.
                    imgData = PelmeRa.Bll.EntityBiz<PelmeRa.Bll.VipPhotoBiz, PelmeRa.Model.VipPhoto>.Proxy.LoadPicture(viip);
                }
            }
            return imgData != null ? Convert.ToBase64String(imgData) : "" ;
        }
    }
}
