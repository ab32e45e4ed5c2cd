/*
 * Runs card transactions through PosProxyDoTradeSingleSTD in Proxydll.dll for balance query,
 * recall, return, sale and settlement. Each method checks for Proxydll.dll in the working
 * directory and points the call at config.ini under the caller's AppDir. It then sends a short
 * request: a 2-character code, a 12-digit amount in hundredths and a trailing original-serial
 * slot. Success needs both a zero return value and '00' at reply offset 12, after which card
 * number and amount are read from fixed offsets. Results go back through the Km_UnionPayParm held
 * in _auo_param, and the return method can hand the whole call over to recall.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 银联商务深圳百富(MIS - POS)　
    /// </summary>
    public class Km_UnionPaysf : Km_UnionPayClass
    {
        /// <summary>
        /// Uses the same key layout as Km_UnionPaysd: a code, a display name, then this class name
        /// after '*'.
        /// </summary>
        public static string UnionType = "SF:深圳百富(MIS - POS)*Km_UnionPaysf";
        /// <summary>
        /// Parameter object of the current call; msg, CardNo and SaleMoney are written into it as
        /// results.
        /// </summary>
        private Km_UnionPayParm _auo_param;
        #region DllPInvoke

        /// <summary>
        /// The DLL is loaded by bare file name, so Windows DLL search decides which file is used.
        /// The config path, the request and the reply buffer are the three arguments.
        /// </summary>
        [DllImport(@"Proxydll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern Int32 PosProxyDoTradeSingleSTD(ref string configfile, ref string ptradereq, System.Text.StringBuilder ptradersp);

        #endregion

        //查询余额
        public override int UnionPay_Balance(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;

            // File.Exists resolves the relative name against the current working directory only.
            if (!System.IO.File.Exists("Proxydll.dll"))
            {
                _auo_param.msg = "目录下未找到动态库文件Proxydll.dll!";
                return -1;
            }

            String input_data, money, config_file;

            int iResult;

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            // The configuration file is expected directly under the caller's AppDir.
            config_file = _auo_param.AppDir + "\\config.ini";
            money = new string('0', 12);
            // The balance request is 20 characters: code 51, twelve zeros for the amount and six
            // spaces for the unused serial slot.
            input_data = "51" + money + new string(' ', 6);

            try
            {
                // A nonzero return means the call itself failed. A zero return still needs reply
                // code 00 at offsets 12 and 13 to count as success.
                iResult = PosProxyDoTradeSingleSTD(ref config_file, ref input_data, ret1);

                if (iResult == 0)
                {
                    //没有返回错误0成功 -1失败
                    if (ret1.ToString().Substring(12, 2) == "00")
                    {
                        Km_Log.WriteLog("UnionPay", "查余额操作完成!" + ret1, null);
                    }
                    else
                    {
                        Km_Log.WriteLog("UnionPay", "查余额操作失败!" + ret1, null);
                        _auo_param.msg = "银行卡查余额失败！返回数据失败！";
                        return -1;
                    }
                }
                else
                {
                    Km_Log.WriteLog("UnionPay", "查余额操作失败!" + ret1 + "------" + iResult, null);
                    _auo_param.msg = "银行卡查余额失败！";
                    return -1;
                }
                // A successful balance query leaves msg, CardNo and SaleMoney unchanged; the reply
                // is only written to the log.
                return 1;
            }
            catch (Exception err)
            {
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
            if (!System.IO.File.Exists("Proxydll.dll"))
            {
                _auo_param.msg = "目录下未找到动态库文件Proxydll.dll!";
                return -1;
            }

            String input_data, money, org_ref, config_file;

            int iResult;

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);

            config_file = _auo_param.AppDir + "\\config.ini";

            _auo_param.RetType = "撤消交易";

            // Recall asks for the original serial number. RetType is set just while the dialog is
            // open, and an empty Returns means cancellation.
            Km_UnionRetMemoBankForm_new bank = new Km_UnionRetMemoBankForm_new(_auo_param, "原交易流水号_6/");
            bank.ShowDialog();
            _auo_param.RetType = "";


            if (bank.Returns == "")
            {
                _auo_param.msg = "提示:取消银联撤消交易操作";
                return -1;
            }

            //获取流水号
            org_ref = bank.OrgSerialNo;


            // The amount comes back through the inherited is_money field after the dialog closes;
            // an empty value cancels.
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
            // The amount is in hundredths, zero-padded to 12 digits; for example, 20.00 gives 2000
            // and then 000000002000.
            money = dwj.ToString("000000000000");

            // Code 11, with org_ref appended as entered and no padding. The other requests fill
            // this trailing slot with six spaces, so the request length here follows the serial's
            // length.
            input_data = "11" + money + org_ref;

            try
            {
                iResult = PosProxyDoTradeSingleSTD(ref config_file, ref input_data, ret1);

                if (iResult == 0)
                {
                    //没有返回错误0成功 -1失败
                    if (ret1.ToString().Substring(12, 2) == "00")
                    {
                        // The amount is 12 digits at offset 83 and the card number is 20
                        // characters at offset 47. A reply shorter than 95 characters throws and
                        // ends in the catch branch.
                        _auo_param.SaleMoney = Convert.ToDouble(ret1.ToString().Substring(83, 12)) / 100;
                        _auo_param.CardNo = ret1.ToString().Substring(47, 20);

                        Km_Log.WriteLog("UnionPay", "撤销操作完成!" + ret1, null);
                    }
                    else
                    {
                        Km_Log.WriteLog("UnionPay", "撤销操作失败!" + ret1, null);
                        _auo_param.msg = "银行卡撤销失败！返回数据失败！";
                        return -1;
                    }
                }
                else
                {
                    Km_Log.WriteLog("UnionPay", "撤销操作失败!" + ret1 + "------" + iResult, null);
                    _auo_param.msg = "银行卡撤销失败！";
                    return -1;
                }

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

        //退货
        public override int UnionPay_Return(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            if (!System.IO.File.Exists("Proxydll.dll"))
            {
                _auo_param.msg = "目录下未找到动态库文件Proxydll.dll!";
                return -1;
            }
            String input_data, money, config_file;

            int iResult;

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);
            config_file = _auo_param.AppDir + "\\config.ini";
            // The operator first picks the refund kind. Choosing recall hands the call to
            // UnionPay_Recall, which repeats the DLL check and runs its own dialogs.
            Km_UnionRetTypeSelect TypeSelect = new Km_UnionRetTypeSelect();
            TypeSelect.ShowDialog();

            if (TypeSelect.Returns == "撤消交易")
            {
                return UnionPay_Recall(_auo_param);
            }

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

            // Return uses code 21 with a blank serial slot, so no original transaction data is
            // sent.
            input_data = "21" + money + new string(' ', 6);

            try
            {
                iResult = PosProxyDoTradeSingleSTD(ref config_file, ref input_data, ret1);

                if (iResult == 0)
                {
                    ///没有返回错误0成功 -1失败
                    if (ret1.ToString().Substring(12, 2) == "00")
                    {
                        _auo_param.SaleMoney = Convert.ToDouble(ret1.ToString().Substring(83, 12)) / 100;
                        _auo_param.CardNo = ret1.ToString().Substring(47, 20);

                        Km_Log.WriteLog("UnionPay", "退货操作完成!" + ret1, null);
                    }
                    else
                    {
                        Km_Log.WriteLog("UnionPay", "退货操作失败!" + ret1, null);
                        _auo_param.msg = "银行卡退货失败！返回数据失败！";
                        return -1;
                    }
                }
                else
                {
                    Km_Log.WriteLog("UnionPay", "退货操作失败!" + ret1 + "------" + iResult, null);
                    _auo_param.msg = "银行卡退货失败！";
                    return -1;
                }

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
            if (!System.IO.File.Exists("Proxydll.dll"))
            {
                _auo_param.msg = "目录下未找到动态库文件Proxydll.dll!";
                return -1;
            }

            String input_data, money, config_file;

            int iResult;

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);
            config_file = _auo_param.AppDir + "\\config.ini";
            //处理金额;
            int dwj = Convert.ToInt32(_auo_param.SaleMoney * 100);
            // The sale amount comes from the caller's SaleMoney; for example, 15.8 gives 1580 and
            // then 000000001580.
            money = dwj.ToString("000000000000");

            // Sale uses code 01, and the serial slot is six spaces.
            input_data = "01" + money + new string(' ', 6);

            try
            {
                iResult = PosProxyDoTradeSingleSTD(ref config_file, ref input_data, ret1);

                if (iResult == 0)
                {
                    //没有返回错误0成功 -1失败
                    if (ret1.ToString().Substring(12, 2) == "00")
                    {
                        // SaleMoney is replaced by the amount the terminal reports.
                        _auo_param.SaleMoney = Convert.ToDouble(ret1.ToString().Substring(83, 12)) / 100;
                        _auo_param.CardNo = ret1.ToString().Substring(47, 20);

                        Km_Log.WriteLog("UnionPay", "消费操作完成!" + ret1, null);
                    }
                    else
                    {
                        Km_Log.WriteLog("UnionPay", "消费操作失败!" + ret1, null);
                        _auo_param.msg = "银行卡消费失败！返回数据失败！";
                        return -1;
                    }
                }
                else
                {
                    Km_Log.WriteLog("UnionPay", "消费操作失败!" + ret1 + "------" + iResult, null);
                    _auo_param.msg = "银行卡消费失败！";
                    return -1;
                }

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

        /// <summary>
        /// 结算
        /// </summary>
        /// <param name="auo_param"></param>
        /// <returns></returns>
        public override int UnionPay_Settle(Km_UnionPayParm auo_param)
        {
            _auo_param = auo_param;
            if (!System.IO.File.Exists("Proxydll.dll"))
            {
                _auo_param.msg = "目录下未找到动态库文件Proxydll.dll!";
                return -1;
            }

            String input_data, money, config_file;

            int iResult;

            System.Text.StringBuilder ret1 = new System.Text.StringBuilder(500);
            config_file = _auo_param.AppDir + "\\config.ini";
            //处理金额;
            int dwj = Convert.ToInt32(_auo_param.SaleMoney * 100);
            // Settlement still sends the caller's SaleMoney in the amount field.
            money = dwj.ToString("000000000000");

            // Settlement uses code 91 with a blank serial slot.
            input_data = "91" + money + new string(' ', 6);

            try
            {
                iResult = PosProxyDoTradeSingleSTD(ref config_file, ref input_data, ret1);

                if (iResult == 0)
                {
                    //没有返回错误0成功 -1失败
                    if (ret1.ToString().Substring(12, 2) == "00")
                    {
                        // Nothing from the settlement reply is stored; it is only logged.
                        Km_Log.WriteLog("UnionPay", "结算操作完成!" + ret1, null);
                    }
                    else
                    {
                        Km_Log.WriteLog("UnionPay", "结算操作失败!" + ret1, null);
                        _auo_param.msg = "银行卡结算失败！返回数据失败！";
                        return -1;
                    }
                }
                else
                {
                    Km_Log.WriteLog("UnionPay", "结算操作失败!" + ret1 + "------" + iResult, null);
                    _auo_param.msg = "银行卡结算失败！";
                    return -1;
                }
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
    }
}
