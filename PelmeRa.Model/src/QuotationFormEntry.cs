/*
 * Maps one quotation line onto QuotationFormEntry, joining item b, unit c, barcode unit e, its
 * header d, and f, the item's settings at the header's branch. ItemName uses e's barcode name when
 * filled, the item name with the unit in parentheses when that name trims to blank, and the plain
 * item name when there is no e row or name. The retail price pairs a stored column with a derived
 * reference price.
 */
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 报价单子表
    /// </summary>
    [Desc("报价单子表")]
    [Table("QuotationFormEntry")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = a.UnitId\r\n                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode \r\n                   left join QuotationForm d on d.id= a.SheetId\r\n                   left join ItemBranch f on f.ItemId=a.itemId and f.BranchId=d.BranchId")]
    public class QuotationFormEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编码")]
        public string SheetId { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public int Sequence { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }
        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }
        /// <summary>
        /// 批发规格
        /// </summary>
        [Desc("批发规格")]
        public double UnitFactor { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 参考零售价
        /// </summary>
        [Desc("参考零售价")]
        [Derive("isnull(f.RetailPrice,b.RetailPrice)")]
        public double CRetailPrice { get; set; }
        /// <summary>
        /// Holds the stored RetailPrice column; the public RetailPrice is marked [Calc] and reads
        /// and writes through this property.
        /// </summary>
        [Column("RetailPrice")]
        public double TempRetailPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Calc]
        public double RetailPrice
        {
            get
            {
                // A stored price that BaseUtil.Dequal, called with 4, does not treat as equal to
                // 0.0 is returned as is: stored 12.5 gives 12.5. Otherwise CRetailPrice applies,
                // which is the branch price f.RetailPrice or, when that is null, the item's
                // b.RetailPrice; branch null and item 9.9 gives 9.9.
                if (!BaseUtil.Dequal(TempRetailPrice, 0.0, 4))
                    return TempRetailPrice;
                return CRetailPrice;
            }
            set
            {
                // The setter only writes the stored field, so assigning 0 makes the getter fall
                // back to the reference price again.
                TempRetailPrice = value;
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
