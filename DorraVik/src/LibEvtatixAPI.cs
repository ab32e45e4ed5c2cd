/*
 * Declares the stdcall, ANSI-string entry points of a native payment control DLL: start-up and
 * teardown, shop and ERP setup, payment, refund, queries, food sync and ticket lists. Results come
 * back in three shapes: a DLL-owned IntPtr with its size, a caller buffer given as a ref or out
 * byte to its first element or as a byte[] with a maximum size, or only the int return code. The
 * ticket pairs split the work between a *_s call with a size parameter and a GetLast* call that
 * takes the buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace DorraVik
{
    /// <summary>
    /// 享钱支付控件 (EVTATIXPayControl.dll, the vendor's payment control) as EvtatixPayBLL calls it.
    /// The *_e entries take and give text encrypted through km_enc.dll; a returned IntPtr is freed
    /// with FreeString.
    /// </summary>
    public static class LibEvtatixAPI
    {
        /// <summary>
        /// Every declaration binds to this one file name, and the DLL is loaded at the first call
        /// to any of them, so a missing file shows up as DllNotFoundException then, not at
        /// start-up.
        /// </summary>
        private const string Dll = "EVTATIXPayControl.dll";

        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int init(IntPtr wnd, int flag);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int UnInit();
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int IsUsing();
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int FreeString(IntPtr sz);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int shop(string shopId, string storeId, string storeName, string storeAddress, string storeUser, string storeTelephone,
            string userId, string userName, string userMobile, string posId, string dogId);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Shop_e(string szJsIn);
        /// <summary>
        /// The DLL writes the address of its result text into szJsOut and the text's length into
        /// plSize; the text has to be read from that address before FreeString releases it. plSize
        /// is a C# long, which is 64 bits.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int PaymentByShop_e(string szJsIn, ref IntPtr szJsOut, ref long plSize);
        /// <summary>
        /// A ref byte passes the address of a single byte, so callers give the first element of
        /// their own buffer, as in ref buf[0].
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetLastPayResult_s(ref byte szJsOut, ref long plSize);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int MidKeyCheck(string szJsIn);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int setProxy(string ip, int port, string user, string password);
        /// <summary>
        /// money is a 32-bit float, so the amount is passed with single precision; for example,
        /// 12.34 becomes about 12.34000015.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int refund2(float money, string orderNo, string refundNo, string password);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int refund_query(string refundNo);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetPayList_e(string szJsIn, ref IntPtr szJsOut, ref long plSize);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int payment_param(string key, string value);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int QueryThird_e(string szJsIn, ref IntPtr szJsOut, ref long plSize);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int assistant(IntPtr wnd);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int unassistant();
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int food_auto_sync(string szParamJson);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int food_full_s(string foodcode, int lMaxSize, out byte szJsOut);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int food_sold_out_s(string foodcode, int lMaxSize, out byte szJsOut);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int food_confirm(int orderId);
        /// <summary>
        /// Only an out IntPtr comes back, with no size parameter, so the length has to come from
        /// the text itself.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SynFoodUpload(string szJsIn, int lQueryTimeOut, out IntPtr szJsOut);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int food_his_query_file(string json, string fileName);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetTicketSupportList_s(ref int plSize);
        /// <summary>
        /// The byte[] goes to the DLL as a pointer to its first element, with lMaxSize passed
        /// beside it as an int.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetLastTicketSupportListResult(byte[] szJsOut, int lMaxSize);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Ticket_s(ref int plSize);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetLastTicketResult(byte[] szJsOut, int lMaxSize);
        /// <summary>
        /// plSize is a ulong here and in GetERPPayWayEx but a long in the *_e payment calls; the
        /// variable passed by ref must have the exact declared type.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetOrderStatus(string szJsIn, ref IntPtr szJsOut, ref ulong plSize);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int InitErpInfo_e(string szJsIn);
        /// <summary>
        /// Using out instead of ref lets callers pass uninitialised variables, and plSize is an int
        /// here, not a long.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int RegApiTrans_e(string szCmd, string szJsIn, int timeOut, out IntPtr szJsOut, out int plSize);
        [DllImport(Dll, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetERPPayWayEx(ref IntPtr szJsOut, ref ulong plSize);
    }
}
