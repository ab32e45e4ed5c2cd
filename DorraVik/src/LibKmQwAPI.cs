/*
 * Declares stdcall, ANSI entry points of a native device library reached through a COM port. It
 * can open, test and close the port, write JSON either asynchronously or write it and wait for a
 * reply, copy and free returned buffers, and register or drop window-message notifications by tag.
 */
using System;
using System.Runtime.InteropServices;

namespace DorraVik
{
    /// <summary>
    /// 清网 face-pay device on a serial port (the vendor's DLL) as EvtatixQwPayBLL calls it;
    /// a returned buffer is freed with QW_FreeData.
    /// </summary>
    public static class LibKmQwAPI
    {
        private const string Dll = "KmQwAPI.dll";

        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int QW_OpenCom(string comName);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int QW_CloseCom();
        /// <summary>
        /// outBuff is a ref long rather than an IntPtr, so the returned address arrives as a 64-bit
        /// integer and has to be wrapped as new IntPtr(value) before QW_StringCopy or QW_FreeData
        /// can take it.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int QW_TestCom(string comName, string json, ref long outBuff, ref int outSize);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int QW_AsynWriteData(string json);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int QW_WriteDataAndWaitRes(string json, ref IntPtr outBuff, ref int outSize, int waitSeconds);
        /// <summary>
        /// dest is the first element of a caller buffer, passed by ref along with destLen; src and
        /// srcLen describe the DLL's buffer.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int QW_StringCopy(ref byte dest, ref int destLen, IntPtr src, int srcLen);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int QW_FreeData(IntPtr data);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int RegisterNotify(string tag, IntPtr hWnd, int msg);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int UnRegisterNotify(string tag);
    }
}
