/*
 * Declares three stdcall, ANSI entry points of a native HTTP helper DLL: Init and UnInit bracket
 * its use, and SetWindowCap takes a window handle and an int type flag.
 */
using System;
using System.Runtime.InteropServices;

namespace DorraVik
{
    /// <summary>
    /// 享钱通讯助手 (the vendor's HTTP helper DLL) as EvtatixPayBLL calls it.
    /// </summary>
    public static class LibEvtatixHttpHelpApi
    {
        private const string Dll = "EvtatixHttpHelp.dll";

        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Init();
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int UnInit();
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SetWindowCap(IntPtr hWnd, int dwType);
    }
}
