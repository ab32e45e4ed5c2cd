/*
 * Describes one line of a purchase inquiry sheet, stored in the InquiryFormEntry table and linked
 * to its header through SheetId. Item and unit names are not stored; they come from SQL Derive
 * expressions over the joins. There b is the item, c the line's own unit, e the barcode-unit row
 * for the same item and barcode, and f the unit named by that barcode row.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// ItemName and UnitName both branch on rtrim(e.BarcodeName). When it is null, as when no
    /// barcode row matches, they give b.Name and c.Name. When it is empty, ItemName is b.Name with
    /// c.Name in brackets, for example Cola(Case), while UnitName already switches to f.Name. A
    /// non-empty barcode name is used as ItemName, with f.Name as the unit.
    /// </summary>
    [Table("InquiryFormEntry")]
    [Desc("询价单子表")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join Unit f on f.Id = e.UnitId
        
        ")]
    public class InquiryFormEntity : Entity
    {
        #region Model
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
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
        [Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
        [Desc("商品名称")]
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
        [Derive(@"case when rtrim(e.BarcodeName) is null then c.Name
							    else f.Name 
				    end")]
        [Desc("单位")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }
    

        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor { get; set; }

        /// <summary>
        /// 采购数量
        /// </summary>
        [Desc("采购数量")]
        public double PurchaseQty { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 金额	
        /// </summary>
        [Desc("金额	")]
        public double SubAmt { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        #endregion
    }
}
