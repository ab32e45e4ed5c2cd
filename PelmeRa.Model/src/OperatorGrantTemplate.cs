using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 收银员权限模板
    /// </summary>
    [Desc("收银员权限模板"), Table("OperatorGrantTemplate")]
    public class OperatorGrantTemplate : Entity
    {
        /// <summary>
        /// 模板编码
        /// </summary>
        [Desc("模板编码"), PK()]
        public string Id { get; set; }
        /// <summary>
        /// 收银员权限
        /// </summary>
        [Desc("收银员权限")]
        public string CashierGrant { get; set; }

        /// <summary>
        /// 收银员折扣范围
        /// </summary>
        [Desc("收银员折扣范围")]
        public double DiscountRate { get; set; }
        /// <summary>
        /// 最高可折让金额
        /// </summary>
        [Desc("最高可折让金额")]
        public double DiscountAmt { get; set; }
        /// <summary>
        /// 整单让价权限
        /// </summary>
        [Desc("整单让价权限"), CharBool()]
        public bool DiscountAmtFlag { get; set; }
        /// <summary>
        /// 最高可折让金额比例
        /// </summary>
        [Desc("最高可折让比例")]
        public double SheetDiscountAmtRate { get; set; }

    }
}
