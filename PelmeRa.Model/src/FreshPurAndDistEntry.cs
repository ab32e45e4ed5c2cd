/*
 * Maps the detail lines of a fresh-produce purchase and distribution sheet. Each line is one item
 * for one branch, with the requested and the delivered quantity. Joins add the item and branch
 * names and the barcode-unit name.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("FreshPurAndDistEntry")]
    [JoinTables(JoinString)]
    [Desc("生鲜采购分货单子表")]
    public class FreshPurAndDistEntry : Entity
    {
        #region 属性

        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// SheetId is the column the header's Details list joins on.
        /// </summary>
        [Derive("a.SheetId")]
        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Derive("c.Name")]
        [Desc("机构名称")]
        public string BranchName { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// If no barcode-unit row matches, the item's name is used. If one matches, its BarcodeName
        /// is used even when null, with no fallback to the item name.
        /// </summary>
        [Derive(@"case when ibu.Barcode is null then b.Name
                   else ibu.BarcodeName
                  end
         ")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        [Desc("单位")]
        public string UnitId { get; set; }

        [Desc("要货数量")]
        public double RequestQty { get; set; }

        [Desc("配送数量")]
        public double DeliveryQty { get; set; }

        [Desc("零售价")]
        public double RetailPrice { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        #endregion 

        /// <summary>
        /// Item, Branch and ItemBarcodeUnit are aliased b, c and ibu; Derive expressions in this
        /// class depend on those aliases.
        /// </summary>
        public const string JoinString = @" left join Item b on b.Id = a.ItemId
                   left join Branch c on c.Id = a.BranchId
                   left join ItemBarcodeUnit ibu on a.ItemId=ibu.ItemId and a.Barcode=ibu.Barcode
                 ";
    }
}
