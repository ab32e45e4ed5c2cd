/*
 * Declares static P/Invoke entry points into mwrf32MH.dll for a contactless card reader: opening
 * and closing a port, beeping and status, key loading and authentication, card request,
 * anticollision and selection, block read and write, a key-block change, a pro reset and transmit
 * pair, hex conversion helpers and LCD display calls. The class holds no state, and each call goes
 * straight to the native library with the stdcall convention. The int returned by rf_init is the
 * icdev value that the other device calls take. Callers own every byte[] buffer and must size it,
 * since only the conversion calls and rf_disp8 pass a length.
 */
using System;
using System.Runtime.InteropServices;

namespace LocalService.Service.ICCard.MHICFunc
{
    /// <summary>
    /// Has only static extern members, so no instance is needed. The runtime binds mwrf32MH.dll on
    /// first use, and a missing library or export surfaces as DllNotFoundException or
    /// EntryPointNotFoundException at that call.
    /// </summary>
    public class MH_Common
    {
        #region DLLiaot

        //*************** 德卡接口 **********************

        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_init", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int
                       rf_init(Int16 port, int baud);
        /// <summary>
        /// Closes the device opened by rf_init, which is declared just above and returns an int
        /// rather than Int16. Because of SetLastError, the runtime saves the Win32 error code after
        /// each of these calls, readable with Marshal.GetLastWin32Error.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_exit", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_exit(int icdev);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_beep", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_beep(int icdev, int msec);
        /// <summary>
        /// state is a caller-allocated buffer that the library fills; its required size is not
        /// stated here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_get_status", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_get_status(int icdev, byte[] state);
        /// <summary>
        /// The plain and _hex key loaders have identical signatures, so nothing at compile time
        /// stops the wrong buffer form being passed to either one.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_load_key", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_load_key(int icdev, int mode, int secnr, byte[] keybuff);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_load_key_hex", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_load_key_hex(int icdev, int mode, int secnr, byte[] keybuff);
        /// <summary>
        /// a_hex and hex_a are the only calls here with an explicit length; both buffers must be
        /// allocated by the caller, and the output buffer must be large enough for the converted
        /// result.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "a_hex", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 a_hex(byte[] asc, byte[] hex, Int32 len);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "hex_a", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 hex_a(byte[] hex, byte[] asc, Int32 len);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_reset", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_reset(int icdev, int msec);
        /// <summary>
        /// rf_request, rf_anticoll and rf_select form a chain: the snr that rf_anticoll writes to
        /// its out parameter is the value rf_select takes, and rf_select then reports a size byte
        /// back.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_request", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_request(int icdev, int mode, out UInt16 tagtype);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_anticoll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_anticoll(int icdev, int bcnt, out UInt32 snr);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_select", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_select(int icdev, UInt32 snr, out byte size);
        /// <summary>
        /// rf_card returns an snr through an out parameter in a single call, with the same out
        /// UInt32 shape as rf_anticoll.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_card", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_card(int icdev, int mode, out UInt32 snr);
        /// <summary>
        /// There are two authentication forms: this one takes a sector number, while the _2 form
        /// takes a key number and a block number separately.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_authentication", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_authentication(int icdev, int mode, int secnr);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_authentication_2", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_authentication_2(int icdev, int mode, int keynr, int blocknr);
        /// <summary>
        /// Block read and write, each in plain and _hex form, pass the block number and one
        /// caller-owned buffer; read fills the buffer and write sends it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_read", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_read(int icdev, int blocknr, byte[] databuff);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_read_hex", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_read_hex(int icdev, int blocknr, byte[] databuff);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_write_hex", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_write_hex(int icdev, int blocknr, byte[] databuff);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_write", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_write(int icdev, int blocknr, byte[] databuff);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_halt", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_halt(int icdev);
        /// <summary>
        /// Argument order matters here: keya comes before the six int values, and keyb comes last.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_changeb3", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_changeb3(int icdev, int sector, byte[] keya, int B0, int B1, int B2, int B3, int Bk, byte[] keyb);
        /// <summary>
        /// rf_pro_rst and rf_pro_trn take byte buffers with no length parameter, so each buffer's
        /// size must cover whatever the library reads or writes.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_pro_rst", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_pro_rst(int icdev, byte[] _Data);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_pro_trn", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_pro_trn(int icdev, byte[] problock, byte[] recv);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_ctl_mode", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_ctl_mode(int icdev, byte mode);
        /// <summary>
        /// The backlight, screen-clear, menu and text display calls take byte-sized flag, line,
        /// offset and type values rather than int.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_CtlBackLight", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_CtlBackLight(int icdev, byte cOpenFlag);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_LcdClrScrn", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_LcdClrScrn(int icdev, byte cLine);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_DispMainMenu", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_DispMainMenu(int icdev);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_DispLcd", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_DispLcd(int icdev, byte line, byte type);
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_DispInfo", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_DispInfo(int icdev, byte line, byte offset, byte[] data);
        /// <summary>
        /// rf_disp8 is the one display call with an explicit Int32 length for its byte buffer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("mwrf32MH.dll", EntryPoint = "rf_disp8", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_disp8(int icdev, Int32 disp_len, byte[] disp_str);

        #endregion
    }
}
