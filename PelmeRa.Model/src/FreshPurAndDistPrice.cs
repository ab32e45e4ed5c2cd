/*
 * Maps the per-item price lines of a fresh-produce purchase and distribution sheet: purchase
 * price, retail price and received quantity. It has no branch column, so a price applies to the
 * item across the sheet.
 */
using LanteTec.Model;
namespace PelmeRa.Model
{
    [Table("FreshPurAndDistPrice")]
    [JoinTables(JoinString)]
    [Desc("生鲜采购分货单价格表")]
    public class FreshPurAndDistPrice : Entity
    {
        #region 属性

        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Derive("a.SheetId")]
        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// Only a missing barcode-unit row falls back to the item's name; a matched row with a null
        /// BarcodeName yields null.
        /// </summary>
        [Derive(@"case when ibu.Barcode is null then b.Name
                   else ibu.BarcodeName
                  end")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        [Desc("单位")]
        public string UnitId { get; set; }

        [Desc("进价")]
        public double PurchasePrice { get; set; }

        [Desc("售价")]
        public double RetailPrice { get; set; }

        [Desc("采购收货")]
        public double ReceivingQty { get; set; }
        #endregion

        /// <summary>
        /// The aliases b and ibu here must match the ones used in ItemName's Derive.
        /// </summary>
        public const string JoinString = @" left join Item b on b.Id = a.ItemId
                   left join ItemBarcodeUnit ibu on a.ItemId=ibu.ItemId and a.Barcode=ibu.Barcode
                 ";
    }
}
