/*
 * Describes one goods line of a gift promotion in the EnquiryPromotionEntry table, tied to its
 * header by SheetId and numbered by Sequence. Item, unit and barcode details come in through left
 * joins. ActualQty is the buy-N-get-one count and ThresholdQty is the minimum quantity before the
 * gift applies.
 */
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// Alias e matches ItemBarcodeUnit on both ItemId and Barcode, so barcode-level values apply
    /// only when this exact barcode is registered for the item. Otherwise the e columns are null
    /// and the Derive expressions fall back to item b.
    /// </summary>
    [Desc("要货赠送促销子表"),
    Table("EnquiryPromotionEntry"),
    JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode ")]
    public class EnquiryPromotionEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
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
        /// ItemName takes e.BarcodeName unless it is null or blank after rtrim, in which case it
        /// takes b.Name. PurchasePrice takes e.PurchasePrice whenever an e row matched, even if
        /// that price is null.
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					else case when rtrim(e.BarcodeName) = ''
							then b.Name
							else e.BarcodeName
						end
				  end")]
        public string ItemName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        [Desc("单位"), Derive("c.Name")]
        public string UnitName { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价"), Derive("b.RetailPrice")]
        public double RetailPrice { get; set; }
        /// <summary>
        /// 进价
        /// </summary>
        [Desc("参考进价"),Derive(" case when e.itemId  is null then  b.PurchasePrice  else  e.PurchasePrice end")]
        public double PurchasePrice { get; set; }
        /// <summary>
        /// 买N送一
        /// </summary>
        [Desc("买N送一")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 买满N件起送
        /// </summary>
        [Desc("买满N件起送")]
        public double ThresholdQty { get; set; }
    }
}
