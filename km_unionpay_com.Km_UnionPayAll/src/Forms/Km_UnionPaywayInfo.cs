/*
 * A one-field scan dialog on Km_UnionInputForm: mode W1 gets the refund title, an order-number
 * caption and length 30, and any other mode gets a payment-code caption and length 0; Check turns
 * down blank input.
 */
namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 扫码窗口。W：微信支付宝付款码；W1：微信支付宝退货的商户订单号；N：扫码消费付款码。
    /// Returns 为扫到/输入的内容，取消为空串。
    /// </summary>
    public class Km_UnionPaywayInfo : Km_UnionInputForm
    {
        public Km_UnionPaywayInfo(string mode)
            : base(mode == "W1" ? "微信支付宝退货" : "扫码支付", new[] { mode == "W1" ? "商户订单号" : "付款码" }, new[] { mode == "W1" ? 30 : 0 })
        {
        }

        protected override string Check()
        {
            return Inputs[0].Text.Trim() == "" ? "请扫描或输入" : "";
        }

        protected override void Save()
        {
            Returns = Inputs[0].Text.Trim();
        }
    }
}
