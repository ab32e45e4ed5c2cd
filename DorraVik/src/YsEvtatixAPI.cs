using System;
using System.Runtime.InteropServices;

namespace DorraVik
{
    /// <summary>
    /// 有数 SDK (the vendor's member / payment / take-away DLL) as the *_YS classes call it:
    /// commands are named strings with a JSON argument; a returned IntPtr is freed with FreeData.
    /// </summary>
    public static class YsEvtatixAPI
    {
        private const string Dll = "YsEvtatixAPI.dll";

        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Init();
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int UnInit();
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Command(string command, string json = null);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int CommandGetResult(string command, string json, out IntPtr result, out int size);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int FreeData(IntPtr data);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetLastErrorDesc(out byte buffer, ref int size);
    }

    /// <summary>
    /// Return code of YsEvtatixAPI calls; 0 is success, as the callers test with result != 0.
    /// </summary>
    public enum YsSDKResult
    {
        Ok = 0,
    }
}
