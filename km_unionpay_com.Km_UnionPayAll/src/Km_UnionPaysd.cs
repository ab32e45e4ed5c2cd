/*
 * Drives card payments through the bankall export of c:\gmc\posinf.dll, with one method per
 * transaction: balance query, recall, reprint, return, sale, settlement and sign-in. Each method
 * first checks that the directory and the DLL exist. It then builds a fixed-width request: cashier
 * and operator each padded to 8, a 3-digit code, a 12-digit amount in hundredths, three
 * original-data slots, '000' and 50 spaces. The reply is read by position: a leading '00' means
 * success, and card number, amount and error text sit at fixed offsets. Results go back through
 * the Km_UnionPayParm held in _auo_param, with 1 for success and -1 otherwise.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 银联商务(山东)
    /// </summary>
    public class Km_UnionPaysd : Km_UnionPayClass
    {
        /// <summary>
        /// Holds a short code, a display name and, after '*', this class's own name.
        /// </summary>
        public static string UnionType = "SD:银联商务(山东)*Km_UnionPaysd";
        /// <summary>
        /// Parameter object of the call in progress. Every public method assigns it first and then
        /// writes its results (msg, CardNo, SaleMoney, PrintFile) into it, so the caller reads them
        /// from the instance it passed in.
        /// </summary>
        private Km_UnionPayParm _auo_param;

        #region DllPInvoke

        /*
        int WINAPI BankAll(char * dlldata,char * outdata)
          说明：金融交易。
          入口参数：	dlldata为调用程序空间指针
          出口参数：outdata为提返回值内存指针
          返回：	0  调用情况取决于outdata
           */
        [DllImport("C:\\gmc\\posinf.dll", EntryPoint = "bankall", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 bankall_native(string inputData, System.Text.StringBuilder outputData);

        /// <summary>
        /// Wrapper over the import. The ref string is handed on by value, so the caller's request
        /// string is never changed and only outputData receives the reply.
        /// </summary>
        private static Int32 bankall(ref string inputData, System.Text.StringBuilder outputData)
        {
            return bankall_native(inputData, outputData);
        }

        #endregion

        //查询余额
        public override int UnionPay_Balance(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;

            String input_data, money;
            String Path = "c:\\gmc";

            // These checks match the absolute DllImport path, so a missing install gives a message
            // and -1 rather than a DllNotFoundException on the first native call.
            if (!System.IO.Directory.Exists(Path))
            {
                _auo_param.msg = "请先在" + Path + "目录下安装银联商务系统!";
                return -1;
            }

            if (!System.IO.File.Exists(Path + "\\posinf.dll"))
            {
                _auo_param.msg = Path + "目录下未找到动态库文件posinf.dll!";
                return -1;
            }

            // A balance query carries no amount, so the 12-digit amount field is all zeros.
            money = "000000000000";

            // The request is 110 characters: cashier 8, operator 8, code 003, amount 12, an
            // 8-character slot, a 12-character slot, a 6-character slot, '000' and 50 spaces.
            // CashNo and OperNo must be at most 8 characters, because a longer value makes the pad
            // count negative and new string throws here, before the try block.
            input_data = _auo_param.CashNo + new string(' ', 8 - _auo_param.CashNo.Length)
                + _auo_param.OperNo + new string(' ', 8 - _auo_param.OperNo.Length)
                + "003" + money + new string(' ', 8) + new string(' ', 12) + new string(' ', 6)
                + "000" + new string(' ', 50);

            // The reply buffer holds 500 characters. The parsing below reads up to offset 84, so a
            // shorter reply makes Substring throw and ends in the catch branch.
            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            try
            {
                // The native return value is ignored here; success is judged only from the reply
                // text.
                bankall(ref input_data, ret1);

                Km_Log.WriteLog("UnionPay", "返回：" + ret1, null);

                // The first two reply characters are the response code. Anything but 00 is a
                // failure, and characters 44 to 83 are appended to msg as the terminal's error
                // text.
                if (ret1.ToString().Substring(0, 2) != "00")
                {
                    _auo_param.msg = "查余失败!" + ret1.ToString().Substring(44, 40);
                    return -1;
                }

                // The card number is the 20 characters starting at offset 6 of the reply.
                _auo_param.CardNo = ret1.ToString().Substring(6, 20);
                // The balance is 12 digits at offset 32 in hundredths; for example, 000000012345
                // parses to 12345 and becomes 123.45.
                _auo_param.SaleMoney = Convert.ToDouble(ret1.ToString().Substring(32, 12)) / 100;
                _auo_param.msg = "查余成功!";

                Km_Log.WriteLog("UnionPay", "查余成功!", null);
                return 1;
            }
            catch (Exception err)
            {
                // Any exception, such as a short reply or a non-numeric amount field, is logged
                // and returned as -1 with its message in msg.
                string errstr = "UnionPay_Balance 返回数据：异常:" + err.Message.ToString();
                Km_Log.WriteLog("UnionPay", errstr, null);
                _auo_param.msg = "提示:" + errstr;
                return -1;
            }
        }
        //撤销
        public override int UnionPay_Recall(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            String org_ref, input_data, money;
            String Path = "c:\\gmc";

            if (!System.IO.Directory.Exists(Path))
            {
                _auo_param.msg = "请先在" + Path + "目录下安装银联商务系统!";
                return -1;
            }

            if (!System.IO.File.Exists(Path + "\\posinf.dll"))
            {
                _auo_param.msg = Path + "目录下未找到动态库文件posinf.dll!";
                return -1;
            }

            // RetType is set only while the dialog is open and is cleared as soon as it closes.
            _auo_param.RetType = "撤消交易";

            // The form is given a label spec for a 6-character original voucher number. An empty
            // Returns afterwards means the operator cancelled.
            Km_UnionRetMemoBankForm_new bank = new Km_UnionRetMemoBankForm_new(_auo_param, "原交易凭证号_6/");
            bank.ShowDialog();
            _auo_param.RetType = "";


            if (bank.Returns == "")
            {
                _auo_param.msg = "提示:取消银联撤消交易操作";
                return -1;
            }

            //获取凭证号
            org_ref = bank.OrgSerialNo;

            // The amount comes back through the inherited is_money field once this dialog closes.
            // An empty string is treated as cancellation.
            Km_UnionMoneyForm form_money = new Km_UnionMoneyForm(this);
            form_money.ShowDialog();
            money = is_money;

            if (money == "")
            {
                _auo_param.msg = "取消银联卡撤消交易操作!";
                return -1;
            }

            //处理金额;
            int dwj = Convert.ToInt32(Convert.ToDouble(money) * 100);
            // The amount is in hundredths, zero-padded to 12 digits; for example, 50.5 gives 5050
            // and then 000000005050. A non-numeric is_money throws FormatException before the try
            // block.
            money = dwj.ToString("000000000000");

            // Recall uses code 001. The 8- and 12-character slots stay blank, and the voucher is
            // right-aligned in the 6-character slot, so '123' becomes three spaces followed by
            // 123. A voucher longer than 6 characters throws here.
            input_data = _auo_param.CashNo + new string(' ', 8 - _auo_param.CashNo.Length)
                + _auo_param.OperNo + new string(' ', 8 - _auo_param.OperNo.Length)
                + "001" + money + new string(' ', 8)
                + new string(' ', 12) + new string(' ', 6 - org_ref.Length) + org_ref
                + "000" + new string(' ', 50);

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            try
            {
                bankall(ref input_data, ret1);

                Km_Log.WriteLog("UnionPay", "返回参数:" + ret1, null);

                if (ret1.ToString().Substring(0, 2) != "00")
                {
                    _auo_param.msg = "撤销交易失败!" + ret1.ToString().Substring(44, 40);
                    return -1;
                }

                Km_Log.WriteLog("UnionPay", "撤销交易成功!", null);

                // 撤销流水POS机系统流水号  交易卡号  交易金额
                _auo_param.CardNo = ret1.ToString().Substring(6, 20);
                // The card number and the amount are read from the same offsets as in the balance
                // reply.
                _auo_param.SaleMoney = Convert.ToDouble(ret1.ToString().Substring(32, 12)) / 100;

                // The receipt file is expected in c:\gmc. PrintFile is assigned and 1 is returned
                // whether or not the file exists.
                string PrintFile = Path + "\\receipt.txt";

                if (!System.IO.File.Exists(PrintFile))
                {
                    _auo_param.msg = "打印文件" + PrintFile + "不存在!";
                }
                _auo_param.PrintFile = PrintFile;
                _auo_param.msg = "撤销交易完成!";
                return 1;
            }
            catch (Exception err)
            {
                string errstr = "UnionPay_Recall 返回数据：异常:" + err.Message.ToString();
                Km_Log.WriteLog("UnionPay", errstr, null);
                _auo_param.msg = "提示:" + errstr;
                return -1;
            }
        }


        //重打印
        public override int UnionPay_Reprint(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            String input_data;
            String Path = "c:\\gmc";

            if (!System.IO.Directory.Exists(Path))
            {
                _auo_param.msg = "请先在" + Path + "目录下安装银联商务系统!";
                return -1;
            }

            if (!System.IO.File.Exists(Path + "\\posinf.dll"))
            {
                _auo_param.msg = Path + "目录下未找到动态库文件posinf.dll!";
                return -1;
            }

            // Reprint follows the same dialog flow as recall, asking only for the original voucher
            // number.
            _auo_param.RetType = "重打印";

            Km_UnionRetMemoBankForm_new bank = new Km_UnionRetMemoBankForm_new(_auo_param, "原交易凭证号_6/");
            bank.ShowDialog();
            _auo_param.RetType = "";


            if (bank.Returns == "")
            {
                _auo_param.msg = "提示:取消银联重打印操作";
                return -1;
            }

            //获取凭证号
            String org_ref = bank.OrgSerialNo;

            // Reprint sends a zero amount; only the voucher number identifies the receipt to
            // print.
            String money = "000000000000";

            // Code 004, with the voucher right-aligned in the 6-character slot exactly as in the
            // recall request.
            input_data = _auo_param.CashNo + new string(' ', 8 - _auo_param.CashNo.Length)
                + _auo_param.OperNo + new string(' ', 8 - _auo_param.OperNo.Length)
                + "004" + money + new string(' ', 8)
                + new string(' ', 12) + new string(' ', 6 - org_ref.Length) + org_ref
                + "000" + new string(' ', 50);

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            try
            {
                bankall(ref input_data, ret1);

                Km_Log.WriteLog("UnionPay", "返回参数：" + ret1, null);

                if (ret1.ToString().Substring(0, 2) != "00")
                {
                    _auo_param.msg = "重打印失败!" + ret1.ToString().Substring(44, 40);
                    return -1;
                }

                Km_Log.WriteLog("UnionPay", "重打印成功!", null);

                // Only the card number is taken from the reply, so SaleMoney keeps whatever the
                // caller passed in.
                _auo_param.CardNo = ret1.ToString().Substring(6, 20);

                string PrintFile = Path + "\\receipt.txt";

                if (!System.IO.File.Exists(PrintFile))
                {
                    _auo_param.msg = "打印文件" + PrintFile + "不存在!";
                }
                _auo_param.PrintFile = PrintFile;
                _auo_param.msg = "重打印完成!";
                return 1;
            }
            catch (Exception err)
            {
                string errstr = "UnionPay_Reprint 返回数据：异常:" + err.Message.ToString();
                Km_Log.WriteLog("UnionPay", errstr, null);
                _auo_param.msg = "提示:" + errstr;
                return -1;
            }
        }

        //退货
        public override int UnionPay_Return(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            String org_ref, org_auth_id, input_data, money;
            String Path = "c:\\gmc";

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            if (!System.IO.Directory.Exists(Path))
            {
                _auo_param.msg = "请先在" + Path + "目录下安装银联商务系统!";
                return -1;
            }

            if (!System.IO.File.Exists(Path + "\\posinf.dll"))
            {
                _auo_param.msg = Path + "目录下未找到动态库文件posinf.dll!";
                return -1;
            }

            _auo_param.RetType = "退货";

            // The form gets a spec with a 12-character and an 8-character field. Its values come
            // back as OrgSerialNo and OrgAuthId.
            Km_UnionRetMemoBankForm_new bank = new Km_UnionRetMemoBankForm_new(_auo_param, "原交易参考号_12/原交易日期_8/");
            bank.ShowDialog();
            _auo_param.RetType = "";


            if (bank.Returns == "")
            {
                _auo_param.msg = "提示:取消银联退货操作";
                return -1;
            }

            org_ref = bank.OrgSerialNo;         //获取原参考号
            org_auth_id = bank.OrgAuthId;

            Km_UnionMoneyForm form_money = new Km_UnionMoneyForm(this);
            form_money.ShowDialog();
            money = is_money;

            if (money == "")
            {
                _auo_param.msg = "取消银联卡退货操作!";
                return -1;
            }

            //处理金额;
            int dwj = Convert.ToInt32(Convert.ToDouble(money) * 100);
            money = dwj.ToString("000000000000");

            // Code 002. Unlike recall, OrgAuthId is left-aligned in the 8-character slot and the
            // reference is left-aligned in the 12-character slot, both padded with trailing
            // spaces, while the 6-character slot stays blank. Values longer than 8 or 12
            // characters throw before the try block.
            input_data = _auo_param.CashNo + new string(' ', 8 - _auo_param.CashNo.Length)
                + _auo_param.OperNo + new string(' ', 8 - _auo_param.OperNo.Length)
                + "002" + money + org_auth_id + new string(' ', 8 - org_auth_id.Length)
                + org_ref + new string(' ', 12 - org_ref.Length) + new string(' ', 6)
                + "000" + new string(' ', 50);

            // Receives the native return value, which is used only in the success log line.
            long iResult;

            try
            {
                iResult = bankall(ref input_data, ret1);

                Km_Log.WriteLog("UnionPay", "返回参数：" + ret1, null);

                if (ret1.ToString().Substring(0, 2) != "00")
                {
                    _auo_param.msg = "退货失败!" + ret1.ToString().Substring(44, 40);
                    return -1;
                }

                Km_Log.WriteLog("UnionPay", "退货成功!---[" + iResult + "]", null);

                // 退货流水POS机系统流水号  交易卡号  交易金额
                _auo_param.CardNo = ret1.ToString().Substring(6, 20);
                _auo_param.SaleMoney = Convert.ToDouble(ret1.ToString().Substring(32, 12)) / 100;

                // This is the same receipt path as in recall, written as a verbatim string.
                string PrintFile = Path + @"\receipt.txt";

                if (!System.IO.File.Exists(PrintFile))
                {
                    _auo_param.msg = "打印文件" + PrintFile + "不存在!";
                }
                _auo_param.PrintFile = PrintFile;
                _auo_param.msg = "退货完成!";
                return 1;
            }
            catch (Exception err)
            {
                string errstr = "UnionPay_Return 返回数据：异常:" + err.Message.ToString();
                Km_Log.WriteLog("UnionPay", errstr, null);
                _auo_param.msg = "提示:" + errstr;
                return -1;
            }

        }

        //消费
        public override int UnionPay_Sale(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            String input_data;
            String Path = "c:\\gmc";

            if (!System.IO.Directory.Exists(Path))
            {
                _auo_param.msg = "请先在" + Path + "目录下安装银联商务系统!";
                return -1;
            }

            if (!System.IO.File.Exists(Path + "\\posinf.dll"))
            {
                _auo_param.msg = Path + "目录下未找到动态库文件posinf.dll!";
                return -1;
            }

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            //处理金额;
            int dwj = Convert.ToInt32(_auo_param.SaleMoney * 100);
            // The amount comes from the caller's SaleMoney; for example, 99.99 gives 9999 and then
            // 000000009999.
            String money = dwj.ToString("000000000000");

            // Sale uses code 000. The 26 spaces are the three original-data slots (8 + 12 + 6)
            // left blank.
            input_data = _auo_param.CashNo + new string(' ', 8 - _auo_param.CashNo.Length)
                + _auo_param.OperNo + new string(' ', 8 - _auo_param.OperNo.Length)
                + "000" + money + new string(' ', 26)
                + "000" + new string(' ', 50);

            try
            {
                bankall(ref input_data, ret1);

                Km_Log.WriteLog("UnionPay", "返回参数：" + ret1, null);

                if (ret1.ToString().Substring(0, 2) != "00")
                {
                    _auo_param.msg = "消费失败!" + ret1.ToString().Substring(44, 40);
                    return -1;
                }

                Km_Log.WriteLog("UnionPay", "消费成功!", null);

                //消费流水POS机系统流水号  交易卡号  交易金额
                _auo_param.CardNo = ret1.ToString().Substring(6, 20);
                // SaleMoney is overwritten with the amount the terminal reports back.
                _auo_param.SaleMoney = Convert.ToDouble(ret1.ToString().Substring(32, 12)) / 100;

                string PrintFile = Path + @"\receipt.txt";

                if (!System.IO.File.Exists(PrintFile))
                {
                    _auo_param.msg = "打印文件" + PrintFile + "不存在!";
                }
                _auo_param.PrintFile = PrintFile;
                _auo_param.msg = "消费完成!";
                return 1;
            }
            catch (Exception err)
            {
                string errstr = "UnionPay_Sale 返回数据：异常:" + err.Message.ToString();
                Km_Log.WriteLog("UnionPay", errstr, null);
                _auo_param.msg = "提示:" + errstr;
                return -1;
            }
        }

        //结算
        public override int UnionPay_Settle(Km_UnionPayParm auo_param)
        {

            _auo_param = auo_param;
            String input_data;
            String Path = "c:\\gmc";

            if (!System.IO.Directory.Exists(Path))
            {
                _auo_param.msg = "请先在" + Path + "目录下安装银联商务系统!";
                return -1;
            }

            if (!System.IO.File.Exists(Path + "\\posinf.dll"))
            {
                _auo_param.msg = Path + "目录下未找到动态库文件posinf.dll!";
                return -1;
            }

            // Settlement uses code 006 with a zero amount and blank original-data slots.
            input_data = _auo_param.CashNo + new string(' ', 8 - _auo_param.CashNo.Length)
                + _auo_param.OperNo + new string(' ', 8 - _auo_param.OperNo.Length)
                + "006" + "000000000000" + new string(' ', 26)
                + "000" + new string(' ', 50);

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            try
            {
                bankall(ref input_data, ret1);

                Km_Log.WriteLog("UnionPay", "返回参数：" + ret1, null);

                if (ret1.ToString().Substring(0, 2) != "00")
                {
                    _auo_param.msg = "结算失败!" + ret1.ToString().Substring(44, 40);
                    return -1;
                }

                Km_Log.WriteLog("UnionPay", "结算成功!", null);

                // Card number and amount are still read from the fixed offsets, so the settlement
                // reply must reach offset 44 or the catch branch runs.
                _auo_param.CardNo = ret1.ToString().Substring(6, 20);
                _auo_param.SaleMoney = Convert.ToDouble(ret1.ToString().Substring(32, 12)) / 100;

                string PrintFile = Path + @"\receipt.txt";

                if (!System.IO.File.Exists(PrintFile))
                {
                    _auo_param.msg = "打印文件" + PrintFile + "不存在!";
                }
                _auo_param.PrintFile = PrintFile;
                _auo_param.msg = "结算完成!";
                return 1;
            }
            catch (Exception err)
            {
                string errstr = "UnionPay_Settle 返回数据：异常:" + err.Message.ToString();
                Km_Log.WriteLog("UnionPay", errstr, null);
                _auo_param.msg = "提示:" + errstr;
                return -1;
            }
        }


        /// <summary>
        /// 签到
        /// </summary>
        /// <param name="auo_param"></param>
        /// <returns></returns>
        public override int UnionPay_Signin(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            String input_data;
            String Path = "c:\\gmc";
            if (!System.IO.Directory.Exists(Path))
            {
                _auo_param.msg = "请先在" + Path + "目录下安装银联商务系统!";
                return -1;
            }

            if (!System.IO.File.Exists(Path + "\\posinf.dll"))
            {
                _auo_param.msg = Path + "目录下未找到动态库文件posinf.dll!";
                return -1;
            }

            //处理金额;
            int dwj = Convert.ToInt32(_auo_param.SaleMoney * 100);
            // Sign-in still sends the caller's SaleMoney in the amount field.
            String money = dwj.ToString("000000000000");

            // Sign-in uses code 005, with the original-data slots left blank.
            input_data = _auo_param.CashNo + new string(' ', 8 - _auo_param.CashNo.Length)
                + _auo_param.OperNo + new string(' ', 8 - _auo_param.OperNo.Length)
                + "005" + money + new string(' ', 26) + "000" + new string(' ', 50);

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            try
            {
                bankall(ref input_data, ret1);

                Km_Log.WriteLog("UnionPay", "返回参数：" + ret1, null);

                if (ret1.ToString().Substring(0, 2) != "00")
                {
                    _auo_param.msg = "签到失败!" + ret1.ToString().Substring(44, 40);
                    return -1;
                }

                Km_Log.WriteLog("UnionPay", "签到成功!", null);

                // Only msg is set on success; nothing beyond the response code is read from the
                // reply.
                _auo_param.msg = "签到完成!";

                return 1;
            }
            catch (Exception err)
            {
                string errstr = "UnionPay_Signin 返回数据：异常:" + err.Message.ToString();
                Km_Log.WriteLog("UnionPay", errstr, null);
                _auo_param.msg = "提示:" + errstr;
                return -1;
            }
        }

    }
}
