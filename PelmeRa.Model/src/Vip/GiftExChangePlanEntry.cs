/*
 * Maps one line of an exchange plan. A line points at either a goods item or a gift voucher class,
 * chosen by PlanFlag. Its name, unit and size are derived from a union of both sources. A
 * barcode-unit row, when one exists, overrides the default name and unit.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// The union in alias b tags Item rows '0' and GiftTicketCls rows '1', and the join matches on
    /// both Id and PlanFlag. An item and a voucher class that share an Id therefore never collide.
    /// Voucher rows get empty barcode and size, and their unit name comes from the GiftTicketType
    /// dictionary.
    /// </summary>
    [Desc("礼品兑换计划单")]
    [Table("GiftExChangePlanEntry")]
    [JoinTables(@" left join (select D.Id, D.Name, D.Barcode, D.Size, E.Name UnitName, '0' PlanFlag FROM Item D left join Unit E ON D.UnitId = E.Id 
                   UNION ALL select D.Id, D.Name, '' Barcode, '' Size, E.Name UnitName, '1' PlanFlag FROM GiftTicketCls D left join Dict:GiftTicketType E ON E.Id = D.GiftTicketType) 
                   AS b on b.Id = a.ItemId and a.PlanFlag = b.PlanFlag 
                  LEFT JOIN ItemBarcodeUnit  f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                  LEFT JOIN Unit g  ON f.UnitId = g.id ")]
    public class GiftExChangePlanEntry : Entity
    {
        /// <summary>
        /// FlowId is a double primary key, not an int.
        /// </summary>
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
        /// <summary>
        /// Uses the barcode-unit name when f.BarcodeName is not null and falls back to b.Name
        /// otherwise. For example, with no ItemBarcodeUnit row for this ItemId and Barcode, f is
        /// null and the item or voucher name shows.
        /// </summary>
        [Desc("商品名称")]
        [Derive(@" case when rtrim(f.BarcodeName) is null then b.Name
					else  f.BarcodeName
						end ")]
        public string ItemName { get; set; }
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// The test is on f.BarcodeName, not on the unit. A barcode row with a name takes the unit
        /// name from g, and a null name falls back to b.UnitName.
        /// </summary>
        [Desc("单位")]
        [Derive(@" case when rtrim(f.BarcodeName) is null then b.UnitName
					else  g.Name
						end ")]
        public string UnitName { get; set; }
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }
        /// <summary>
        /// Integral is a whole number of points per exchange here, while the sheet-line counterpart
        /// stores points as a double.
        /// </summary>
        [Desc("兑换所需积分")]
        public int Integral { get; set; }
        [Desc("兑换数量")]
        public double ItemQty { get; set; }
        [Desc("会员兑换上限数量")]
        public double LimitQty { get; set; }
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }
        [Desc("兑换类型")]
        public string PlanFlag { get; set; }
        /// <summary>
        /// Yields 1 when an ItemBarcodeUnit row matched this ItemId and Barcode, and 0 otherwise,
        /// independent of BarcodeName.
        /// </summary>
        [Derive("case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
    }
}
