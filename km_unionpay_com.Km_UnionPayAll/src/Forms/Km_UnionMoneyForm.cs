/*
 * Amount dialog that accepts only a positive number and hands the text back through the driver's
 * is_money field.
 */
namespace km_unionpay_com.Km_UnionPayAll
{
    /// <summary>
    /// 金额窗口：确定时把金额写入驱动的 is_money，取消时 is_money 为空串。
    /// </summary>
    public class Km_UnionMoneyForm : Km_UnionInputForm
    {
        private readonly Km_UnionPayClass union;

        public Km_UnionMoneyForm(Km_UnionPayClass union)
            : base("交易金额", new[] { "金额(元)" }, new[] { 11 })
        {
            this.union = union;
            // Cleared at creation, so a cancelled dialog leaves an empty amount.
            union.is_money = "";
        }

        protected override string Check()
        {
            double money;
            // Rejects text, 0 and negatives, parsed in the current culture. The box takes at most
            // 11 characters.
            if (!double.TryParse(Inputs[0].Text.Trim(), out money) || money <= 0)
            {
                return "请输入正确的金额!";
            }
            return "";
        }

        protected override void Save()
        {
            // Stores the trimmed text, not the parsed number.
            union.is_money = Inputs[0].Text.Trim();
        }
    }
}
