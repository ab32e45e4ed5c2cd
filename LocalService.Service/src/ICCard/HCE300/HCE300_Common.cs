/*
 * Declares static P/Invoke entry points into HCE300_API.dll. All of them use the stdcall
 * convention and return an int. They cover opening and closing a port, resetting, reading and
 * writing a track, and getting or setting the device type, track 2 density, record format and
 * dialog flag. HCE300_Operator does not call these declarations. It resolves the HCE300_Open,
 * HCE300_Close, HCE300_Read and HCE300_Write exports at runtime through delegates with matching
 * signatures, and there a result of 0 means success.
 */
using System.Runtime.InteropServices;

namespace LocalService.Service.ICCard.HCE300
{
    public class HCE300_Common
    {
        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_Open(int port);

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_Close();

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_Reset(int ResetWay);

        /// <summary>
        /// A byte[] is blittable, so the marshaler pins it and whatever the DLL writes lands
        /// directly in the caller's array. The caller must allocate it large enough, as the
        /// operator does with 250 bytes.
        /// </summary>
        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_Read(int TrackNo, byte[] ReadData);

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_Write(int TrackNo, byte[] WriteData);

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_GetLastStatus();

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_SetTrack2Density(int InBPI);

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_SetRecordFormat(int InFormat);

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_SetShowDialog(int InFlag);

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_Break();

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_SetDeviceType(int InDeviceType);

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_GetDeviceType();

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_GetTrack2Density();

        [DllImport("HCE300_API.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int HCE300_GetRecordFormat();
    }
}
