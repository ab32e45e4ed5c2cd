/*
 * Maps one line of a points-exchange sheet. The goods item or voucher class is resolved by
 * PlanFlag through the same kind of union join as the plan entries, with shelf life added. The
 * line stores quantities, per-unit points, dates and tax rates, and computes its points total from
 * them.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    [Desc("积分兑换单")]
    [Table("IntegralExChangeEntry")]
    [JoinTables(@"  left join (select D.Id, D.Name, D.Barcode, D.Size, D.ShelfLife, E.Name UnitName, '0' PlanFlag FROM Item D left join Unit E ON D.UnitId = E.Id 
                   UNION ALL select D.Id, D.Name, '' Barcode, '' Size, 0 ShelfLife, E.Name UnitName, '1' PlanFlag FROM GiftTicketCls D left join Dict:GiftTicketType E ON E.Id = D.GiftTicketType) 
                   AS b on b.Id = a.ItemId and a.PlanFlag = b.PlanFlag 
                   LEFT JOIN ItemBarcodeUnit  f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                  LEFT JOIN Unit g  ON f.UnitId = g.id  ")]
    public class IntegralExChangeEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("单据编码")]
        public string SheetId { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        [Desc("商品名称")]
        [Derive(@" case when rtrim(f.BarcodeName) is null then b.Name
					else  f.BarcodeName
						end ")]
        public string ItemName { get; set; }
        [Desc("单位")]
        public string UnitId { get; set; }
        [Desc("单位")]
        [Derive(@" case when rtrim(f.BarcodeName) is null then b.UnitName
					else  g.Name
						end ")]
        public string UnitName { get; set; }
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }
        [Desc("兑换数量")]
        public double ItemQty { get; set; }
        /// <summary>
        /// Integral is the points figure for the plan quantity, since TotalIntegral divides by
        /// ItemOnPlanQty.
        /// </summary>
        [Desc("兑换单品积分")]
        public double Integral { get; set; }
        /// <summary>
        /// Computed on every read as Integral * ItemQty / ItemOnPlanQty in double arithmetic, and
        /// the setter discards any assigned value. For example, Integral 100, ItemQty 3 and
        /// ItemOnPlanQty 2 give 150. With ItemOnPlanQty 0 the result is infinity, or NaN when
        /// ItemQty is also 0, rather than an exception.
        /// </summary>
        [Calc]
        [Desc("兑换所需积分")]
        public double TotalIntegral
        {
            set {}
            get { return Integral * ItemQty/ItemOnPlanQty; }
        }
        /// <summary>
        /// ShelfLife comes from b, so it is 0 for voucher lines and null when no item matched.
        /// </summary>
        [Desc("保质天数")]
        [Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }
        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }
        [Desc("保质期")]
        public DateTime ValidDate { get; set; }
        [Desc("兑换类型")]
        public string PlanFlag { get; set; }
        [Desc("税率")]
        public double TaxRate { get; set; }
        [Desc("进项税率")]
        public double InTaxRate { get; set; }
        [Derive("case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
        /// <summary>
        /// ItemOnPlanQty is the plan's exchange quantity and is the divisor in TotalIntegral.
        /// </summary>
        [Desc("兑换计划数量")]
        public double ItemOnPlanQty { get; set; }
        [Desc("兑换上限数量")]
        public double LimitQty { get; set; }
    }
}
