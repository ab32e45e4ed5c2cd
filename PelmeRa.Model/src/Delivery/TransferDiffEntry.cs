/*
 * Maps the item lines of a transfer difference sheet, ordered by Sequence, with item, unit and
 * barcode details joined in by ItemId, UnitId and Barcode. Quantities, difference and amount are
 * all stored columns, and none is computed in code.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    [Desc("调拨差异单子表"), Table("TransferDiffEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId 
                   left join TransferDiff d on d.Id =a.SheetId 
                   left join ItemBarcodeUnit ibu on ibu.ItemId=a.ItemId and ibu.Barcode=a.Barcode
    ")]
    [OrderBy(" a.Sequence ")]
    public class TransferDiffEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// SheetId ties the line to its TransferDiff header, which is joined as d.
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// With no matching barcode row or a null BarcodeName the item name is used; a blank one
        /// gives the item name with the unit in parentheses, such as "Rice(Bag)"; any other value
        /// is shown as it is.
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(ibu.BarcodeName) is null then b.Name
					else case when rtrim(ibu.BarcodeName) = ''
							then b.Name + '('+c.Name+')'
							else ibu.BarcodeName
						end
				  end")]
        public string ItemName { get; set; }
        [Desc("单位ID")]
        public string UnitId { get; set; }
        [Desc("单位"), Derive("c.Name")]
        public string UnitName { get; set; }
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }
        [Desc("应收数量")]
        public double TransferOutQty { get; set; }
        [Desc("实收数量")]
        public double TransferInQty { get; set; }
        [Desc("差异数量")]
        public double DiffQty { get; set; }
        [Desc("差异金额")]
        public double DiffAmt { get; set; }
        [Desc("单价")]
        public double TransferPrice { get; set; }
        [Desc("配送规格")]
        public double UnitFactor { get; set; }
        [Desc("库存差异数量")]
        public double StockDiffQty { get; set; }
        [Desc("税率")]
        public double TaxRate { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
