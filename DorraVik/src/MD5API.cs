using System.Runtime.InteropServices;

namespace DorraVik
{
    /// <summary>
    /// 享钱 MD5 (the vendor's native signing DLL) as MD5BLL calls it.
    /// </summary>
    public static class MD5API
    {
        [DllImport("MD5API.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string MD5_Encrypt(string str);
    }
}
