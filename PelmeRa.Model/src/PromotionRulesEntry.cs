/*
 * Maps table PromotionRulesEntry, which holds the tier rows of a promotion sheet ordered by
 * Sequence. Each row has an item count, a discount, an amount or price cut, a count and a remark.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("PromotionRulesEntry")]
    public class PromotionRulesEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("促销单编码")]
        public string SheetId { get; set; }

        [Desc("排序")]
        public int Sequence { get; set; }
        
        [Desc("件数")]
        public int ItemCount { get; set; }

        [Desc("折扣")]
        public double Discount { get; set; }

        /// <summary>
        /// Amt is one field used for both meanings in its label, an amount or a price reduction.
        /// </summary>
        [Desc("金额/降价")]
        public double Amt { get; set; }

        [Desc("次数")]
        public int Count { get; set; }

        [Desc("介绍")]
        public string Remark { get; set; }
    }
}
