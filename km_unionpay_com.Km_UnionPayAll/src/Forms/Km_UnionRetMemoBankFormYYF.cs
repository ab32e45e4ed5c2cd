/*
 * Check passes when either of the two order-number fields has non-blank text, and Save copies all
 * three trimmed entries into the public fields; a null or empty RetType falls back to a fixed
 * title.
 */
namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 扫码退货的原交易窗口：原订单号或原第三方订单号（二选一），以及退货备注。
    /// </summary>
    public class Km_UnionRetMemoBankFormYYF : Km_UnionInputForm
    {
        public string OrgSerialNo = "";
        public string OrgAuthId = "";
        public string OrgReferNo = "";

        public Km_UnionRetMemoBankFormYYF(Km_UnionPayParm auo_param)
            : base(string.IsNullOrEmpty(auo_param.RetType) ? "退货交易" : auo_param.RetType,
                   new[] { "原订单号", "原第三方订单号", "备注" }, new[] { 32, 64, 32 })
        {
        }

        protected override string Check()
        {
            return Inputs[0].Text.Trim() == "" && Inputs[1].Text.Trim() == "" ? "请输入原订单号或原第三方订单号" : "";
        }

        protected override void Save()
        {
            OrgSerialNo = Inputs[0].Text.Trim();
            OrgAuthId = Inputs[1].Text.Trim();
            // OrgReferNo receives the third field, the memo.
            OrgReferNo = Inputs[2].Text.Trim();
        }
    }
}
