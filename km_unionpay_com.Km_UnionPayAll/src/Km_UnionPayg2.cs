/*
 * Drives an external payment terminal from a point-of-sale program through one native entry point,
 * MisPosInterface, by overriding the Km_UnionPayClass operations for sale, return, void, reprint,
 * balance, settlement and sign-in. Each operation stores the caller's Km_UnionPayParm, may show
 * dialogs to collect the original transaction's reference or a scanned code, fills a fresh
 * InputStruct with a transaction type and padded till, cashier and flow numbers, and makes one
 * call. Success is decided by the response code "00" alone; the call's integer return value is
 * only logged. Results reach the caller through the parameter object's msg and PrintFile fields
 * plus a return value of 1 or -1.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace km_unionpay_com.Km_UnionPayAll
{
    public class Km_UnionPayg2 : Km_UnionPayClass
    {
        /// <summary>
        /// Static label concatenated once, at type initialization, from a prefix, a descriptive
        /// text and the class name.
        /// </summary>
        public static string UnionType = "G2:" + "北京捷文V1.10*" + "Km_UnionPayg2";
        /// <summary>
        /// Parameter object of the operation in progress; every public operation overwrites it on
        /// entry, and its msg, PrintFile and RetType fields carry results and context back to the
        /// caller and to the dialogs that receive it.
        /// </summary>
        private Km_UnionPayParm _auo_param;

        /// <summary>
        /// Request block marshalled field by field in declaration order. Each ByValTStr field is a
        /// fixed ANSI buffer whose SizeConst counts the terminating null, so SizeConst 13 holds at
        /// most 12 characters; the padding code below produces exactly those lengths, such as
        /// 12-digit amounts and 15-character till numbers. Fields an operation does not set remain
        /// null in the managed struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct InputStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string transType;//交易类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string transAmount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string InstallmentTimes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string oldAuthNo;    //原授权号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string oldPostrace;  //原系统参考号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string oldHostTrace; //原交易参考号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string oldTransDate; //原交易日期
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string ProjectCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string PersonNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string OldTerminalNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string OldBatchNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
            public string Track2;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 105)]
            public string Track3;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 26)]
            public string MerchantNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string TerminalNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 61)]
            public string MerchantNameCH;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 61)]
            public string MerchantNameEN;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string CashTraceNum; //收银机流水号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst =16)]
            public string CashPcNum; //收银机号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string CashierNum;   //收银员号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
            public string LongQRPay;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 38)]
            public string CouponNum;//优惠券代金券券号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string PlatID;   //交易平台标识
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string MerOrderID;
                            
        }
        /// <summary>
        /// Response block the native call fills through the ref parameter, with the same
        /// fixed-buffer layout as the request; the operations below read rspCode and RspMessage
        /// from it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct OutputStruct
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string transType;
            /// <summary>
            /// Only the exact value "00" counts as success in every operation; any other value,
            /// including an empty code, is handled as a failure.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string rspCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string RspMessage;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 26)]
            public string merchantNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string terminalNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 61)]
            public string MerchantNameCH;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 61)]
            public string MerchantNameEN;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
            public string AcquirerCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string Issuer;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
            public string PosCenter;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string CardNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string OperID;   //收银员操作号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
            public string OldTranType;  //原交易类型
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string expDate;  //有效期
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string batchNum;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string posTraceNum; //系统参考号 主刷凭条ReferNo
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
            public string TransDateTime;//14 yyyymmddhhnnss yyyymmdd主刷凭条TransDate hhnnss主刷凭条TransTime
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string AuthorNum; //授权号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string HostTrace;    //交易参考号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string TransAmount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst =13)]
            public string TipsAmount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
            public string SumAmount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string TotalAmount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst= 6)]
            public string ForeignCardCPCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string CardHoldAmount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public string OfflineFlag;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string CashPcNum; //收银机号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string CashierNum; //收银员号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string CashTraceNum; //收银机流水号
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string TransName;//摘录Tranname,附加CVM
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string OriginalAmount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
            public string DiscountAmount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
            public string PublicQRCode; //如果存在附加域49，该域为动态二维码对应的静态二维码
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string OrderCode;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 101)]
            public string Sigfre; //51111011111111111103333111223800000000000000000000000000000000000000
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1000)]
            public string ESignData;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1000)]
            public string Remark;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
            public string QrType; //直角码0：条码打印 1：二维码打印
        }
        /// <summary>
        /// Single native entry point for every operation: the request is marshalled by value into
        /// ANSI fixed buffers and the response in both directions through ref. StdCall must match
        /// the export's convention. A missing DLL or entry point raises DllNotFoundException or
        /// EntryPointNotFoundException, which each operation catches in its try block.
        /// </summary>
        [DllImport("KeeperClient.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int MisPosInterface(InputStruct request, ref OutputStruct response);
        /// <summary>
        /// Sends type "04" with only the till and cashier numbers and returns 1 when the response
        /// code is "00"; no print file is assigned, so PrintFile keeps whatever the parameter
        /// object already held.
        /// </summary>
        public override int UnionPay_Balance(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            long nRet;
            InputStruct z_request = new InputStruct();
            OutputStruct z_response = new OutputStruct();
            z_request.transType = "04";
            // Left-pads the till number with zeros to 15 characters, the capacity of the 16-byte
            // field: CashNo "12" gives 13 zeros then "12". A value longer than 15 makes the count
            // negative, so the string constructor throws ArgumentOutOfRangeException here, outside
            // the try, and the exception reaches the caller. The cashier number on the next line
            // follows the same rule.
            z_request.CashPcNum = new string('0', 15 - _auo_param.CashNo.Length) + _auo_param.CashNo;
            z_request.CashierNum = new string('0', 15 - _auo_param.OperNo.Length) + _auo_param.OperNo;
             
            try
            {
                // The parameters are logged only after this call returns, so a call that throws
                // leaves no record of what was sent.
                nRet = MisPosInterface(z_request, ref z_response);
                Km_Log.WriteLog("UnionPay", "g2.uf_balance传入参数：" + "transtype=" + z_request.transType + ",cashPcNum=" + z_request.CashPcNum + ",cashierNum=" + z_request.CashierNum);
                // nRet only goes into the log; the outcome rests on rspCode.
                if (z_response.rspCode != "00")
                {
                    Km_Log.WriteLog("查余额失败：[" + z_response.rspCode + "],描述" + z_response.RspMessage + "!---[" + nRet + "]");
                    _auo_param.msg = "查余额失败" + z_response.RspMessage;
                    return (-1);
                }
                Km_Log.WriteLog("查余额成功!---[" + nRet + "]");
            }
            catch (Exception ex)
            {
                // Any exception from the call or the response marshalling becomes a -1 result with
                // the exception text in msg.
                string showtext = "UnionPay_Balance 返回查询余额数据异常:" + ex.Message.ToString();
                Km_Log.WriteLog("UnionPay", showtext);
                _auo_param.msg = "提示:" + showtext;
                return (-1);
            }
            _auo_param.msg = "查询余额成功!";
            return 1;
        }

        /// <summary>
        /// Voids an earlier transaction: asks the operator for the original serial number, sends
        /// type "02" with the current amount, and on success points PrintFile at the receipt file.
        /// UnionPay_Return also delegates here when the operator picks the void option.
        /// </summary>
        public override int UnionPay_Recall(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            long nRet;
            string OrgSerialNo;
            InputStruct z_request = new InputStruct();
            OutputStruct z_response = new OutputStruct();

            Km_UnionRetMemoBankForm_new fm = new Km_UnionRetMemoBankForm_new(_auo_param, "原交易流水号_6/");
            fm.ShowDialog();
            OrgSerialNo = fm.OrgSerialNo;
            // An empty entry from the dialog is treated as a cancellation, and the method returns
            // before any native call.
            if (OrgSerialNo == "")
            {
                _auo_param.msg = "取消银联卡消费操作";
                return (-1);
            }
            z_request.transType = "02";
            // Multiplies the amount by 100 and formats it as 12 digits: SaleMoney 12.34 becomes
            // 1234 and then "000000001234". Convert.ToInt32 rounds to the nearest integer, halves
            // to the even value, and throws OverflowException when the scaled amount exceeds
            // Int32.MaxValue; this line is outside the try.
            z_request.transAmount = Convert.ToInt32(_auo_param.SaleMoney * 100).ToString("000000000000");
            z_request.CashPcNum = new string('0', 15 - _auo_param.CashNo.Length) + _auo_param.CashNo;
            z_request.CashierNum = new string('0', 15 - _auo_param.OperNo.Length) + _auo_param.OperNo;
            // Flow number left-padded to 6 digits, then 24 spaces, filling the 30 usable
            // characters: FlowNo "57" gives "000057" followed by 24 spaces. Sale and return fill
            // the tail with zeros instead.
            z_request.CashTraceNum = new string('0', 6 - _auo_param.FlowNo.Length) + _auo_param.FlowNo + new string(' ', 24);
            // The original serial number is padded on the right: "123" becomes "123000". More than
            // 6 characters makes the count negative and throws before the try.
            z_request.oldPostrace = OrgSerialNo + new string('0', 6 - OrgSerialNo.Length);
            try
            {
                Km_Log.WriteLog("UnionPay", "g2.uf_recall传入参数：" + "transtype=" + z_request.transType + ",transamount=" + z_request.transAmount + ",CashTraceNum=" + z_request.CashTraceNum + ",oldPostrace=" + z_request.oldPostrace + ",cashierNum=" + z_request.CashierNum);
                nRet = MisPosInterface(z_request, ref z_response);
                if (z_response.rspCode != "00")
                {
                    // Both the device code and nRet are logged, while msg gets only the device's
                    // message text.
                    Km_Log.WriteLog("撤消失败：[" + z_response.rspCode + "],描述" + z_response.RspMessage + "!---[" + nRet + "]");
                    _auo_param.msg = "撤消失败" + z_response.RspMessage;
                    return (-1);
                }
                Km_Log.WriteLog("撤消成功!---[" + nRet + "]");
            }
            catch (Exception ex)
            {
                // Same exception handling as the other operations: -1 with the exception text in
                // msg.
                string showtext = "UnionPay_Recall 返回撤消数据异常:" + ex.Message.ToString();
                Km_Log.WriteLog("UnionPay", showtext);
                _auo_param.msg = "提示:" + showtext;
                return (-1);
            }
            // A missing receipt file is only logged; PrintFile is still set and 1 returned, so a
            // caller printing from PrintFile cannot assume the file exists.
            string pfile;
            pfile = _auo_param.AppDir + @"\xyprint.txt";
            if (File.Exists(pfile) == false)
            {
                Km_Log.WriteLog("打印文件" + pfile + "不存在!");
            }
            _auo_param.PrintFile = pfile;
            _auo_param.msg = "撤消成功!";
            return 1;
        }

        /// <summary>
        /// Reprints the receipt of an earlier transaction identified by its serial number, using
        /// type "61"; no amount or flow number is sent.
        /// </summary>
        public override int UnionPay_Reprint(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            long nRet;
            InputStruct z_request = new InputStruct();
            OutputStruct z_response = new OutputStruct();
            // Set before the dialog is built because the dialog receives this same parameter
            // object.
            _auo_param.RetType = "重打印";
            Km_UnionRetMemoBankForm_new fm = new Km_UnionRetMemoBankForm_new(_auo_param, "原交易流水号_6");
            fm.ShowDialog();
            if (fm.OrgSerialNo == "")
            {
                _auo_param.msg = "取消银联卡重打印操作";
                return (-1);
            }
            // Same right padding to 6 characters as in UnionPay_Recall.
            z_request.oldPostrace = fm.OrgSerialNo + new string('0', 6 - fm.OrgSerialNo.Length);
            z_request.transType = "61";
            z_request.CashPcNum = new string('0', 15 - _auo_param.CashNo.Length) + _auo_param.CashNo;
            z_request.CashierNum = new string('0', 15 - _auo_param.OperNo.Length) + _auo_param.OperNo;
            
            try
            {
                Km_Log.WriteLog("g2.uf_reprint传入参数：" + "transtype=" + z_request.transType + ",oldpostrace=" + z_request.oldPostrace + ",cashPcNum=" + z_request.CashPcNum + ",cashierNum=" + z_request.CashierNum);
                nRet = MisPosInterface(z_request, ref z_response);
                if (z_response.rspCode != "00")
                {
                    Km_Log.WriteLog("重打印失败：[" + z_response.rspCode + "],描述" + z_response.RspMessage + "!---[" + nRet + "]");
                    _auo_param.msg = "重打印失败" + z_response.RspMessage;
                    return (-1);
                }
                Km_Log.WriteLog("重打印成功!---[" + nRet + "]");
            }
            catch (Exception ex)
            {
                string showtext = "UnionPay_Reprint 返回重打印数据异常:" + ex.Message.ToString();
                Km_Log.WriteLog("UnionPay", showtext);
                _auo_param.msg = "提示:" + showtext;
                return (-1);
            }
            string pfile;
            // The receipt path and missing-file handling match the other transaction methods.
            pfile = _auo_param.AppDir + @"\xyprint.txt";
            if (File.Exists(pfile) == false)
            {
                Km_Log.WriteLog("打印文件" + pfile + "不存在!");
            }
            _auo_param.PrintFile = pfile;
            _auo_param.msg = "重打印成功!";
            return 1;
        }

        /// <summary>
        /// Handles returns in three branches chosen through dialogs: a void delegated wholly to
        /// UnionPay_Recall, a refund by scanned order number (type "94") when mobile payment is
        /// enabled and chosen, or a card refund by original reference and date (type "03"). The
        /// amount, till, cashier and flow fields are then filled the same way for both refund
        /// branches.
        /// </summary>
        public override int UnionPay_Return(Km_UnionPayParm auo_param)//退货
        {
            _auo_param = auo_param;
            long nRet;
            string flag = "";
            string WxAliNo = "";
            string OrgSerialNo = "";
            string OrgAuthId = "";
            InputStruct z_request = new InputStruct();
            OutputStruct z_response = new OutputStruct();

            Km_UnionRetTypeSelect fm1 = new Km_UnionRetTypeSelect();
            fm1.ShowDialog();

            // Choosing the void option returns UnionPay_Recall's result directly; its own dialog
            // and cancellation handling apply instead of the steps below.
            if (fm1.Returns == "撤消交易")
            {
                return UnionPay_Recall(_auo_param);
            }

            // MobilePay must parse as an integer; a non-numeric value throws FormatException here,
            // outside any try. Below 2 no choice is offered, flag stays empty and the card branch
            // runs.
            if (int.Parse(_auo_param.MobilePay) >= 2)
            {
                Km_UnionPayway fm2 = new Km_UnionPayway(_auo_param);
                fm2.ShowDialog();
                flag = fm2.Returns;
            }
            // The branch is picked by exact string comparison, so the option text the dialog
            // returns and this literal have to stay identical, or every refund falls into the card
            // branch.
            if (flag == "微信支付宝(F2)")
            {
                Km_UnionPaywayInfo fm = new Km_UnionPaywayInfo("W1");
                fm.ShowDialog();
                WxAliNo = fm.Returns;
                if (WxAliNo == "")
                {
                    _auo_param.msg = "取消微信支付宝退货操作";
                    return (-1);
                }
                z_request.transType = "94";
                // The scanned number goes into MerOrderID; oldHostTrace and oldTransDate stay
                // unset on this path.
                z_request.MerOrderID = WxAliNo;
            }
            else
            {
                 _auo_param.RetType = "退货";
                // The dialog asks for two values; its OrgSerialNo field carries the reference and
                // its OrgAuthId field the date, copied unchanged into oldHostTrace and
                // oldTransDate below.
                Km_UnionRetMemoBankForm_new fm = new Km_UnionRetMemoBankForm_new(_auo_param, "原交易参考号_12/原交易日期_4/");
                fm.ShowDialog();
                OrgSerialNo = fm.OrgSerialNo;
                OrgAuthId = fm.OrgAuthId;
                // Only an empty reference counts as cancellation; an empty date is still sent.
                if (OrgSerialNo == "")
                {
                    _auo_param.msg = "取消银行卡退货操作";
                    return (-1);
                }
                z_request.transType = "03";
                z_request.oldHostTrace = OrgSerialNo;
                z_request.oldTransDate = OrgAuthId;
            }
            z_request.transAmount = Convert.ToInt32(_auo_param.SaleMoney * 100).ToString("000000000000");
            z_request.CashPcNum = new string('0', 15 - _auo_param.CashNo.Length) + _auo_param.CashNo;
            z_request.CashierNum = new string('0', 15 - _auo_param.OperNo.Length) + _auo_param.OperNo;
            // Same 6-digit flow padding as in UnionPay_Sale, followed by 24 zeros to reach 30
            // characters.
            z_request.CashTraceNum = new string('0', 6 - _auo_param.FlowNo.Length) + _auo_param.FlowNo + new string('0', 24);
            try
            {
                Km_Log.WriteLog("g2.uf_return传入参数：" + "transtype=" + z_request.transType + ",transamount=" + z_request.transAmount + ",CashTraceNum=" + z_request.CashTraceNum + ",oldHostTrace=" + z_request.oldHostTrace + ",oldTransdate=" + z_request.oldTransDate + ",cashPcNum=" + z_request.CashPcNum + ",cashierNum=" + z_request.CashierNum);
                nRet = MisPosInterface(z_request, ref z_response);
                if (z_response.rspCode != "00")
                {
                    Km_Log.WriteLog("退货失败：[" + z_response.rspCode + "],描述" + z_response.RspMessage + "!---[" + nRet + "]");
                    _auo_param.msg = "退货失败" + z_response.RspMessage;
                    return (-1);
                }
                Km_Log.WriteLog("退货成功!---[" + nRet + "]");
            }
            catch (Exception ex)
            {
                string showtext = "UnionPay_Return 返回退货数据异常:" + ex.Message.ToString();
                Km_Log.WriteLog("UnionPay", showtext);
                _auo_param.msg = "提示:" + showtext;
                return (-1);
            }
            string pfile;
            pfile = _auo_param.AppDir + @"\xyprint.txt";
            if (File.Exists(pfile) == false)
            {
                Km_Log.WriteLog("打印文件" + pfile + "不存在!");
            }
            _auo_param.PrintFile = pfile;
            _auo_param.msg = "退货成功!";
            return 1;
        }

        /// <summary>
        /// Takes a payment of SaleMoney: type "92" with a scanned code in LongQRPay when mobile
        /// payment is enabled and chosen, otherwise card sale type "01". On success the receipt
        /// file path is handed back in PrintFile.
        /// </summary>
        public override int UnionPay_Sale(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            string flag = "";
            string WxAliNo = "";
            long nRet;
            InputStruct z_request = new InputStruct();
            OutputStruct z_response = new OutputStruct();
            // Same MobilePay gate as UnionPay_Return; a value below 2 leaves flag empty so the
            // card type is used without asking.
            if (int.Parse(_auo_param.MobilePay) >= 2)
            {
                Km_UnionPayway fm = new Km_UnionPayway(_auo_param);
                fm.ShowDialog();
                flag = fm.Returns;
            }

            if (flag == "微信支付宝(F2)")
            {
                Km_UnionPaywayInfo fm = new Km_UnionPaywayInfo("W");
                fm.ShowDialog();
                WxAliNo = fm.Returns;
                // An empty code from the dialog is treated as a cancellation and no native call is
                // made.
                if (WxAliNo == "")
                {
                    _auo_param.msg = "取消微信支付宝消费操作";
                    return (-1);
                }
                z_request.transType = "92";
                z_request.LongQRPay = WxAliNo;
            }
            else
            {
                z_request.transType = "01";
            }

            z_request.transAmount = Convert.ToInt32(_auo_param.SaleMoney * 100).ToString("000000000000");
            z_request.CashPcNum = new string('0', 15 - _auo_param.CashNo.Length) + _auo_param.CashNo;
            z_request.CashierNum = new string('0', 15 - _auo_param.OperNo.Length) + _auo_param.OperNo;
            // FlowNo "57" yields "000057" plus 24 zeros, 30 characters in the 31-byte field; a
            // FlowNo longer than 6 throws here, outside the try.
            z_request.CashTraceNum = new string('0', 6 - _auo_param.FlowNo.Length) + _auo_param.FlowNo + new string('0', 24);
            
            try
            {
                Km_Log.WriteLog("UnionPay", "g2.uf_sale传入参数：" + "transtype=" + z_request.transType + ",transamount=" + z_request.transAmount + ",CashTraceNum=" + z_request.CashTraceNum + ",cashPcNum=" + z_request.CashPcNum + ",cashierNum=" + z_request.CashierNum);
                nRet = MisPosInterface(z_request, ref z_response);
                if (z_response.rspCode != "00")
                {
                    Km_Log.WriteLog("消费失败：[" + z_response.rspCode + "],描述" + z_response.RspMessage + "!---[" + nRet + "]");
                    _auo_param.msg = "消费失败" + z_response.RspMessage;
                    return (-1);
                }
                Km_Log.WriteLog("消费成功!---[" + nRet + "]");
            }
            catch (Exception ex)
            {
                string showtext = "UnionPay_Sale 返回消费数据异常:" + ex.Message.ToString();
                Km_Log.WriteLog("UnionPay", showtext);
                _auo_param.msg = "提示:" + showtext;
                return (-1);
            }
            string pfile;
            pfile = _auo_param.AppDir + @"\xyprint.txt";
            if (File.Exists(pfile) == false)
            {
                Km_Log.WriteLog("打印文件" + pfile + "不存在!");
            }
            _auo_param.PrintFile = pfile;
            _auo_param.msg = "消费成功!";
            return 1;
        }

        /// <summary>
        /// Sends type "52" with only the till and cashier numbers and, on success, returns the
        /// receipt path in PrintFile like the transaction methods.
        /// </summary>
        public override int UnionPay_Settle(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            long nRet;
            InputStruct z_request = new InputStruct();
            OutputStruct z_response = new OutputStruct();
            z_request.transType = "52";
            z_request.CashPcNum = new string('0', 15 - _auo_param.CashNo.Length) + _auo_param.CashNo;
            z_request.CashierNum = new string('0', 15 - _auo_param.OperNo.Length) + _auo_param.OperNo;
            // transAmount is never set for this request, so concatenating it adds nothing to the
            // log text; this log call runs before and outside the try.
            Km_Log.WriteLog("g2.uf_settle传入参数：" + "transtype=" + z_request.transType + ",transamount=" + z_request.transAmount + ",cashPcNum=" + z_request.CashPcNum + ",cashierNum=" + z_request.CashierNum);
            try
            {
                nRet = MisPosInterface(z_request, ref z_response);
                if (z_response.rspCode != "00")
                {
                    Km_Log.WriteLog("结算失败：[" + z_response.rspCode + "],描述" + z_response.RspMessage + "!---[" + nRet + "]");
                    _auo_param.msg = "结算失败" + z_response.RspMessage;
                    return (-1);
                }
                Km_Log.WriteLog("结算成功!---[" + nRet + "]");
            }
            catch (Exception ex)
            {
                string showtext = "UnionPay_Settle 返回结算数据异常:" + ex.Message.ToString();
                Km_Log.WriteLog("UnionPay", showtext);
                _auo_param.msg = "提示:" + showtext;
                return (-1);
            }
            string pfile;
            pfile = _auo_param.AppDir + @"\xyprint.txt";
            if (File.Exists(pfile) == false)
            {
                Km_Log.WriteLog("打印文件" + pfile + "不存在!");
            }
            _auo_param.PrintFile = pfile;
            _auo_param.msg = "结算成功!";
            return 1;

        }

        /// <summary>
        /// Sends type "51" with the till and cashier numbers; unlike settlement it assigns no print
        /// file, so PrintFile keeps its previous value.
        /// </summary>
        public override int UnionPay_Signin(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            long nRet;
            InputStruct z_request = new InputStruct();
            OutputStruct z_response = new OutputStruct();
            z_request.transType = "51";
            z_request.CashPcNum = new string('0', 15 - _auo_param.CashNo.Length) + _auo_param.CashNo;
            z_request.CashierNum = new string('0', 15 - _auo_param.OperNo.Length) + _auo_param.OperNo;
            Km_Log.WriteLog("g2.uf_signin传入参数：" + "transtype=" + z_request.transType + ",cashPcNum=" + z_request.CashPcNum + ",cashierNum=" + z_request.CashierNum);
            try
            {
                nRet = MisPosInterface(z_request, ref z_response);
                if (z_response.rspCode != "00")
                {
                    Km_Log.WriteLog("签到失败：[" + z_response.rspCode + "],描述" + z_response.RspMessage + "!---[" + nRet + "]");
                    _auo_param.msg = "签到失败" + z_response.RspMessage;
                    return (-1);
                }
                Km_Log.WriteLog("签到成功!---[" + nRet + "]");
            }
            catch (Exception ex)
            {
                string showtext = "UnionPay_Signin 返回签到数据异常:" + ex.Message.ToString();
                Km_Log.WriteLog("UnionPay", showtext);
                _auo_param.msg = "提示:" + showtext;
                return (-1);
            }
            _auo_param.msg = "签到成功!";
            return 1;
        }


    }
}
