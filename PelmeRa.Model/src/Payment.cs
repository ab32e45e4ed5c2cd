/*
 * Maps a payment method to the Payment table, alias a, and resolves the VipIntegralFlag code to a
 * name through a dictionary join. Rows come back ordered by a.orderNum. RetailPay's PayWay joins
 * to this table's Id.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 付款方式
    /// </summary>
    [DescAttribute("付款方式")]
    [TableAttribute("Payment")]
    [JoinTables("left join Dict:VipIntegralFlag g on g.Id=a.VipIntegralFlag")]
    [OrderBy(" a.orderNum ")]
    public class Payment : Entity
    {
        /// <summary>
        /// ID
        /// </summary>
        [PK]
        [DescAttribute("编码")]
        public string Id { get; set; }

        [DescAttribute("名称")]
        public string Name { get; set; }

        [DescAttribute("开钱箱标志")]
        [CharBool()]
        public Boolean CashBoxFlag { get; set; }

        [DescAttribute("是否打印二联")]
        [CharBool()]
        public Boolean RepeatFlag { get; set; }

        [DescAttribute("二联不打印商品")]
        [CharBool()]
        public Boolean RepeatItemFlag { get; set; }

        [DescAttribute("后台标志")]
        [CharBool()]
        public Boolean Flag { get; set; }

        [DescAttribute("前台标志")]
        [CharBool()]
        public Boolean PosFlag { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// orderNum is a string, so if the column is text as well, ordering goes by characters and
        /// "10" sorts before "2".
        /// </summary>
        [DescAttribute("顺序")]
        public string orderNum { get; set; }

        [DescAttribute("管理卡券号")]
        [CharBool()]
        public Boolean IsshowNo { get; set; }

        [DescAttribute("快捷键")]
        public string keyName { get; set; }

        [DescAttribute("是否交款")]
        [CharBool()]
        public Boolean HandInFlag { get; set; }

        [DescAttribute("积分")]
        public string VipIntegralFlag { get; set; }

        /// <summary>
        /// g is the Dict:VipIntegralFlag join. When the code has no dictionary entry, the left join
        /// leaves this null.
        /// </summary>
        [DescAttribute("是否积分")]
        [Derive("g.Name")]
        public string VipIntegralFlagName { get; set; }

        [DescAttribute("虚收标识")]
        [CharBool()]
        public bool VirtualPayFlag { get; set; }

        /// <summary>
        /// Reads the same a.Flag column as the Boolean Flag property, but exposes it as text next
        /// to the CharBool form.
        /// </summary>
        [DescAttribute("后台标志")]
        [Derive("a.Flag")]
        public string FlagStr { get; set; }

        [DescAttribute("抹零标识")]
        [CharBool()]
        public Boolean RoundFlag { get; set; }

    }
}
