/*
 * Declares static P/Invoke entry points into mwhrf_bj.dll, all stdcall with SetLastError set. They
 * cover opening a USB reader, beeping, selecting a card, loading keys, authenticating a sector,
 * reading and writing blocks, converting between hex text and bytes, halting, and changing a
 * sector's keys. rf_usbopen returns an int device handle, which every rf_ call takes as icdev; the
 * other functions return an Int16 status. MH_RF_U010_Operator calls the same exports through
 * runtime-resolved delegates with matching signatures and treats a status of 0 as success.
 */
using System;
using System.Runtime.InteropServices;

namespace LocalService.Service.ICCard.MHICFunc
{
    public class MH_RF_U010_Common
    {
        /// <summary>
        /// CharSet.Auto only affects string parameters, and none of these functions take strings,
        /// so it changes nothing here. SetLastError lets Marshal.GetLastWin32Error report the DLL's
        /// last Win32 error after a call.
        /// </summary>
        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int rf_usbopen();

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_usbclose(int icdev);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_beep(int icdev, int msec);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_get_status(int icdev, [MarshalAs(UnmanagedType.LPArray)] byte[] state);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_load_key(int icdev, int mode, int secnr, [MarshalAs(UnmanagedType.LPArray)] byte[] keybuff);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_load_key_hex(int icdev, int mode, int secnr, [MarshalAs(UnmanagedType.LPArray)] byte[] keybuff);

        /// <summary>
        /// As the operator uses it, len counts hex characters and the output holds half as many
        /// bytes. So 12 characters become a 6-byte key, and 32 characters become a 16-byte block.
        /// </summary>
        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 a_hex([MarshalAs(UnmanagedType.LPArray)] byte[] asc, [MarshalAs(UnmanagedType.LPArray)] byte[] hex, int len);

        /// <summary>
        /// This is the reverse direction: len counts input bytes and asc receives twice as many
        /// characters, so 16 block bytes need a 32-byte buffer.
        /// </summary>
        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 hex_a([MarshalAs(UnmanagedType.LPArray)] byte[] hex, [MarshalAs(UnmanagedType.LPArray)] byte[] asc, int len);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_reset(int icdev, int msec);

        /// <summary>
        /// rf_request, rf_anticoll and rf_select return their results through out parameters, which
        /// the marshaler copies back after the call.
        /// </summary>
        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_request(int icdev, int mode, out UInt16 tagtype);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_anticoll(int icdev, int bcnt, out UInt32 snr);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_select(int icdev, uint snr, out byte size);

        /// <summary>
        /// snr is a caller-allocated buffer; the operator passes 5 bytes.
        /// </summary>
        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_card(int icdev, int mode, [MarshalAs(UnmanagedType.LPArray)] byte[] snr);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_authentication(int icdev, int mode, int secnr);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_authentication_2(int icdev, int mode, int keynr, int blocknr);

        /// <summary>
        /// Arrays marshaled as LPArray are pinned for the call, so the bytes rf_read writes into
        /// databuff are visible to the caller. The operator passes 16 bytes per block.
        /// </summary>
        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_read(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_read_hex(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_write_hex(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_write(int icdev, int blocknr, [MarshalAs(UnmanagedType.LPArray)] byte[] databuff);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_halt(int icdev);

        [DllImport("mwhrf_bj.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern Int16 rf_changeb3(int icdev, int sector, [MarshalAs(UnmanagedType.LPArray)] byte[] keya, int B0, int B1, int B2, int B3, int Bk, [MarshalAs(UnmanagedType.LPArray)] byte[] keyb);


    }
}
