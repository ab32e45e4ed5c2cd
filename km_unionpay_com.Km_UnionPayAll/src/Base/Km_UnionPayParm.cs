/*
 * Data passed between the cashier program and a driver. Km_UnionPayParm holds the inputs and
 * results of one transaction, and PayParameter carries a scan-code order from its order call to
 * its query calls.
 */
namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 银联交易参数：收银端填入收银机号、收银员、流水号、金额等，驱动类把结果（卡号、金额、打印文件、提示）写回。
    /// </summary>
    public class Km_UnionPayParm
    {
        /// <summary>程序目录，终端动态库的配置文件与打印文件在此目录下</summary>
        public string AppDir = "";
        /// <summary>收银机号</summary>
        public string CashNo = "";
        /// <summary>收银员号</summary>
        public string OperNo = "";
        /// <summary>收银流水号</summary>
        public string FlowNo = "";
        /// <summary>交易金额（元），成功后为终端返回的金额</summary>
        public double SaleMoney;
        /// <summary>交易卡号（扫码支付为订单号）</summary>
        public string CardNo = "";
        /// <summary>退货类别：撤消交易/退货/重打印，原交易信息窗口据此显示标题</summary>
        public string RetType = "";
        /// <summary>签购单打印文件</summary>
        public string PrintFile = "";
        /// <summary>移动支付开关：2及以上时让收银员选择银行卡或微信支付宝</summary>
        public string MobilePay;
        /// <summary>返回给收银端的提示信息</summary>
        public string msg = "";
    }

    /// <summary>
    /// 扫码类交易的轮询参数：下单后未知结果时保存订单号与交易类别，供查询方法使用。
    /// </summary>
    public class PayParameter
    {
        /// <summary>
        /// Filled by the Detail override, then read by the Search calls, the receipt and the manual
        /// confirmation.
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// Tells whether the polled order is a payment or a refund.
        /// </summary>
        public NumPayType PayType { get; set; }
    }

    public enum NumPayType
    {
        Pay,
        Return
    }
}
