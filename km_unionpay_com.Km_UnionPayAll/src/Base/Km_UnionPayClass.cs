/*
 * Base driver for payment terminals. Every operation is virtual and returns 1 for success or -1
 * for failure with msg set, and the base versions only report the operation as unsupported.
 * Pay_Main and Return_Main place an order through a Detail override, then poll the matching Search
 * override while a wait window shows. A success writes a receipt file, and when polling runs out
 * CheckOrderOverTime asks the cashier. UnionPayParm is shared state: DetailAndSearch sets it, and
 * the overrides, the receipt and the confirmation read and write it.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 银联驱动基类。各终端类覆盖自己支持的交易；未覆盖的交易返回-1并给出提示。
    /// 扫码类终端覆盖 Pay_Detail/Pay_Search（Return_Detail/Return_Search），由 Pay_Main（Return_Main）
    /// 下单并在结果未知时轮询查询。
    /// </summary>
    public class Km_UnionPayClass
    {
        /// <summary>当前交易参数</summary>
        public Km_UnionPayParm UnionPayParm;
        /// <summary>金额窗口输入的金额，空串表示取消</summary>
        public string is_money = "";
        /// <summary>参数设置窗口的显示名称与对应 ini 键名</summary>
        public string[] str_name;
        public string[] str_ini;

        /// <summary>轮询次数与间隔（毫秒）</summary>
        protected int SearchTimes = 20;
        /// <summary>
        /// With the defaults, polling lasts at most 20 × 3000 ms = 60 s before the manual check,
        /// and a subclass may change both values.
        /// </summary>
        protected int SearchInterval = 3000;

        /// <summary>
        /// Puts a message naming the operation into msg and returns the failure code -1.
        /// </summary>
        private int NotSupported(Km_UnionPayParm auo_param, string name)
        {
            auo_param.msg = "该银联接口不支持" + name + "交易!";
            return -1;
        }

        public virtual int UnionPay_Balance(Km_UnionPayParm auo_param) { return NotSupported(auo_param, "查余额"); }
        public virtual int UnionPay_Recall(Km_UnionPayParm auo_param) { return NotSupported(auo_param, "撤消"); }
        public virtual int UnionPay_Reprint(Km_UnionPayParm auo_param) { return NotSupported(auo_param, "重打印"); }
        public virtual int UnionPay_Return(Km_UnionPayParm auo_param) { return NotSupported(auo_param, "退货"); }
        public virtual int UnionPay_Sale(Km_UnionPayParm auo_param) { return NotSupported(auo_param, "消费"); }
        public virtual int UnionPay_Settle(Km_UnionPayParm auo_param) { return NotSupported(auo_param, "结算"); }
        public virtual int UnionPay_Signin(Km_UnionPayParm auo_param) { return NotSupported(auo_param, "签到"); }
        public virtual int UnionPay_ParmSet(Km_UnionPayParm auo_param) { return NotSupported(auo_param, "参数设置"); }

        /// <summary>下单：1成功，-1失败，0结果未知（payparm 带回订单号，转入查询）</summary>
        public virtual int Pay_Detail(PayParameter payparm) { return NotSupported(UnionPayParm, "扫码消费"); }
        /// <summary>查询：1成功，-1失败，0仍在处理</summary>
        public virtual int Pay_Search(PayParameter payparm) { return NotSupported(UnionPayParm, "消费查询"); }
        /// <summary>
        /// These use the same codes as Pay_Detail and Pay_Search, for refunds.
        /// </summary>
        public virtual int Return_Detail(PayParameter payparm) { return NotSupported(UnionPayParm, "扫码退货"); }
        public virtual int Return_Search(PayParameter payparm) { return NotSupported(UnionPayParm, "退货查询"); }

        public int Pay_Main(Km_UnionPayParm auo_param)
        {
            // typeName is shown in the dialogs and written into receipt and log lines.
            return DetailAndSearch(auo_param, Pay_Detail, Pay_Search, "消费/SALE");
        }

        public int Return_Main(Km_UnionPayParm auo_param)
        {
            return DetailAndSearch(auo_param, Return_Detail, Return_Search, "退货/RETURN");
        }

        private int DetailAndSearch(Km_UnionPayParm auo_param, Func<PayParameter, int> detail, Func<PayParameter, int> search, string typeName)
        {
            // Stored first because the Detail and Search overrides, WritePosPrintFile and
            // CheckOrderOverTime all work on it.
            UnionPayParm = auo_param;
            // A fresh PayParameter per transaction: Detail fills OrderNo, and the Search calls
            // read it.
            PayParameter payparm = new PayParameter();
            int ret = detail(payparm);
            // 1 and -1 are final, and only 0 (result unknown) leads into polling.
            if (ret != 0)
            {
                return ret;
            }
            // The wait window covers only the polling, and finally closes it even when a Search
            // call throws.
            Km_PayLoading.StartLoading("正在查询交易结果，请稍候...");
            try
            {
                for (int i = 0; i < SearchTimes; i++)
                {
                    // Sleeps before each query, so the first query comes SearchInterval ms after
                    // the order.
                    Thread.Sleep(SearchInterval);
                    ret = search(payparm);
                    if (ret != 0)
                    {
                        // Only a success writes a receipt, using the CardNo the Search override
                        // left in UnionPayParm; -1 returns without one.
                        if (ret == 1)
                        {
                            WritePosPrintFile(payparm.OrderNo, typeName, UnionPayParm.CardNo);
                        }
                        return ret;
                    }
                }
            }
            finally
            {
                Km_PayLoading.EndLoading();
            }
            // Reached only when every query returned 0. The top-most wait window is already
            // closed, so the dialog is not hidden behind it.
            return CheckOrderOverTime(payparm.OrderNo, typeName, "交易超时，请手工确认交易结果！");
        }

        /// <summary>
        /// 交易结果未知时由收银员人工确认：确认成功返回1并生成打印文件，否则返回-1。
        /// </summary>
        public int CheckOrderOverTime(string orderNo, string typeName, string message)
        {
            Km_Log.WriteLog("UnionPay", typeName + "结果未知，订单号:" + orderNo);
            // The modal Yes/No box blocks until the cashier answers.
            DialogResult dr = MessageBox.Show(message + "\r\n订单号:" + orderNo + "\r\n顾客是否已支付成功？", typeName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                // With no terminal result, the order number is returned as CardNo and printed as
                // the card number.
                UnionPayParm.CardNo = orderNo;
                UnionPayParm.msg = typeName + "人工确认成功";
                WritePosPrintFile(orderNo, typeName, orderNo);
                Km_Log.WriteLog("UnionPay", typeName + "人工确认成功，订单号:" + orderNo);
                return 1;
            }
            UnionPayParm.msg = typeName + "人工确认失败";
            Km_Log.WriteLog("UnionPay", typeName + "人工确认失败，订单号:" + orderNo);
            return -1;
        }

        /// <summary>
        /// 新订单号：时间戳（到毫秒）+ 交易类别 + 收银机号 + 3位随机数。
        /// </summary>
        public string NewPayOrderNo(int kind)
        {
            // Works before any transaction has set UnionPayParm, and the cash register number is
            // then left out.
            string cashNo = UnionPayParm == null ? "" : UnionPayParm.CashNo;
            // Example: kind 1 and cash number "05" give the 17-digit timestamp, then "1", then
            // "05", then a number from 100 to 998, since Next excludes its upper bound.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + kind + cashNo + new Random().Next(100, 999);
        }

        /// <summary>
        /// 写签购单打印文件（程序目录 kmprintfile.txt），并设置 PrintFile。
        /// </summary>
        public void WritePosPrintFile(string orderNo, string typeName, string cardNo)
        {
            // One fixed file in the current directory, overwritten by each receipt.
            string file = Environment.CurrentDirectory + "\\kmprintfile.txt";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("交易类型:" + typeName);
            sb.AppendLine("订单号:" + orderNo);
            sb.AppendLine("卡号:" + cardNo);
            // Two decimals, so 12.5 prints as 12.50, formatted in the current culture.
            sb.AppendLine("金额:" + UnionPayParm.SaleMoney.ToString("0.00"));
            sb.AppendLine("收银机:" + UnionPayParm.CashNo + "  收银员:" + UnionPayParm.OperNo);
            sb.AppendLine("时间:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
            // Set only after the write succeeds, so a failing write throws and leaves PrintFile as
            // it was.
            UnionPayParm.PrintFile = file;
        }
    }
}
