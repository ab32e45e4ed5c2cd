/*
 * Maps one detail row of a promotion sheet, read from the PromotionEntry table (alias a) with
 * item, unit, category, brand and VIP-class tables left-joined. Its own columns hold the sheet
 * link, the item, category and brand ids, prices, limits and flags. The properties marked Derive
 * are filled from SQL expressions over the joined aliases instead of from columns of this table.
 * PromotionM reaches these rows through its Details list, keyed by SheetId.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// The joins are chained: Unit c is reached through the item's UnitId, not through a column of
    /// this table, so UnitName is null whenever ItemId matches no Item row; being left joins, they
    /// keep entries that have no match.
    /// </summary>
    [Table("PromotionEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join ItemCls d on d.Id = a.ItemClsId
                   left join ItemBrand e on e.Id = a.BrandId
                   left join VipCls f on f.Id = a.VipClsId ")]
    public class PromotionEntry : Entity
    {
        /// <summary>
        /// The primary key is a double, not a string like the parent sheet's Id.
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }        

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        [Desc("商品零售价(整单优惠用)")]
        [Derive("b.RetailPrice")]
        public string ItemRetailPrice { get; set; }

        [Desc("单位")]
        [Derive("b.UnitId")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [Desc("类别编码")]
        public string ItemClsId { get; set; }

        /// <summary>
        /// The name is looked up through the entry's own ItemClsId, not through the item's
        /// category.
        /// </summary>
        [Desc("类别名称")]
        [Derive("d.Name")]
        public string ItemClsName { get; set; }

        [Desc("品牌编码")]
        public string BrandId { get; set; }
         
        [Desc("品牌名称")]
        [Derive("e.Name")]
        public string BrandName { get; set; }

        [Desc("计价方式")]
        [Derive("b.ValuationFlag")]    
        public string ValuationFlag { get; set; }

        [Desc("零售价")]
        public double ReferReatailPrice { get; set; }

        [Desc("参考进价")]
        public double ReferPurchasePrice { get; set; }

        [Desc("每笔需购数量")]
        public double ThresholdQty { get; set; }

        [Desc("特价类型")]
        public string PromotionFlag { get; set; }

        /// <summary>
        /// A null PromotionFlag counts as '0' and shows '特价', '1' shows '折扣', and any other value
        /// matches no branch and yields NULL.
        /// </summary>
        [Desc("特价类型")]
        [Derive(@"(case isNull(a.PromotionFlag,'0')
                 when '0' then '特价'
                 when '1' then '折扣' end)")]
        public string PromotionFlagName { get; set; }

        [Desc("特价")]
        public double PromotionPrice { get; set; }

        [Desc("分摊价格")]
        public double ApportionPrice { get; set; }

        [Desc("折扣")]
        public double Discount { get; set; }

        [Desc("全场限购数量")]
        public double OverAlllimitQty { get; set; }

        [Desc("单笔限购数量")]
        public double limitQty { get; set; }

        [Desc("联营扣点")]
        public string PoolRate { get; set; }      
        
        [Desc("标志")]
        public string Flag { get; set; }

        /// <summary>
        /// Flag follows the same pattern: null or '0' gives '买', '1' gives '赠', and anything else
        /// gives NULL.
        /// </summary>
        [Desc("标志")]
        [Derive(@"case isNull(a.Flag,'0') when '0' then '买' when '1' then '赠' end")]
        public string FlagName { get; set; }
         
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }

        [Calc]
        [Desc("可输数量")]
        public double UserQty { get; set; }

        [Calc]
        [Desc("赠品方式")]
        public string PresentFlag { get; set; }

        [Desc("会员每日限购")]
        public double VipDayLimitQty { get; set; }

        [Desc("会员每月限购")]
        public double VipMonthLimitQty { get; set; }

        [Desc("会员档期限购")]
        public double VipStageQty { get; set; }

        [Desc("组号")]
        public int GroupNum { get; set; }
    }
}
