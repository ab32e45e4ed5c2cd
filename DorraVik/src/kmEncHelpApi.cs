using System;
using System.Runtime.InteropServices;

namespace DorraVik
{
    /// <summary>
    /// km_enc.dll (the vendor's text encryption for the payment control); the returned buffer is
    /// freed with FreeMemory.
    /// </summary>
    public static class kmEncHelpApi
    {
        private const string Dll = "km_enc.dll";

        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int EncString3(string inString, out IntPtr outString, out uint pOutBufLen);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int DecString2(string inString, out IntPtr outString, out uint pOutBufLen);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int FreeMemory(IntPtr buffer);
    }
}
