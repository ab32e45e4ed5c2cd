/*
 * Maps one line of a transfer request in table TransferRequestEntry. It uses the same join set as
 * the transfer-in line, but header alias d points at TransferRequest, so ItemBranch e and Stock s
 * follow the requesting branch. Price handling mirrors TransferInEntry: RetailPrice prefers the
 * stored column value and falls back to the branch or item retail price. Here CRetailSubAmt is
 * calculated in memory rather than derived in SQL, and it multiplies by TransferQty where the
 * transfer-in line uses TransferInQty.
 */
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
	/// <summary>
	/// 调货申请单子表 
	/// </summary>
	[Desc("调货申请单子表"),Table("TransferRequestEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join TransferRequest d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
	public class TransferRequestEntry:Entity
	{
		#region Model
        /// <summary>
        /// 流动号
        /// </summary>
        [PK,Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
		/// 单据编号
		/// </summary>
		[Desc("单据编号"),Derive("a.SheetId")]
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
		/// 国际条码
		/// </summary>
		[Desc("国际条码")]
		public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称"),Derive(@"case when rtrim(f.BarcodeName) is null then b.Name
					    else case when rtrim(f.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else f.BarcodeName
						    end
				    end")]
		public string ItemName { get; set; }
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
        /// 规格
        /// </summary>
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }
		/// <summary>
		/// 数量
		/// </summary>
		[Desc("调货数量")]
		public double TransferQty { get; set; }
		/// <summary>
		/// 折合标准单位比率
		/// </summary>
		[Desc("配送规格")]
		public double UnitFactor { get; set; }
		/// <summary>
		/// 标准单位数量
		/// </summary>
		[Desc("库存单位数量")]
		public double ActualQty { get; set; }
        /// <summary>
        /// 批发价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 批发金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }
        /// <summary>
        /// 要货机构库存数量
        /// </summary>
        [Desc("要货机构库存数量"),Derive("s.StockQty")]
        public double StockQty { get; set; }
        /// <summary>
		/// 备注
		/// </summary>
		[Desc("备注")]
		public string Memo { get; set; }
        /// <summary>
        /// 保质期
        /// </summary>
        [Desc("保质天数"), Derive("b.ShelfLife")]
        public int  ShelfLife { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价"), Derive("isnull(e.RetailPrice,b.RetailPrice)")]
        public double CRetailPrice { get; set; }
        /// <summary>
        /// 临时零售价
        /// </summary>
        [Column("RetailPrice")]
        public double TempRetailPrice { get; set; }
        /// <summary>
		/// 零售价
		/// </summary>
		[Desc("零售价"),Calc]
		public double RetailPrice {
            // Returns the stored RetailPrice column when set, otherwise CRetailPrice, which is the
            // requesting branch's ItemBranch price or, when that is null, the item's retail price.
            get { 
				// A stored value that BaseUtil.Dequal matches to 0 counts as unset, so a real
				// retail price of 0 cannot be kept: stored 0 with a catalog price of 4 gives 4.
				if (!BaseUtil.Dequal(TempRetailPrice, 0)){
					return TempRetailPrice;
				}else {
					return CRetailPrice;
				} 
            }
            // Writes only the stored column; assigning 0 makes the getter fall back to
            // CRetailPrice.
            set { TempRetailPrice = value; }
        }
        /// <summary>
		/// 零售金额
		/// </summary>
		[Desc("零售金额"),Calc]
		public double CRetailSubAmt {
            // Flag "0" means no ItemBarcodeUnit row for this item and barcode, so the price
            // multiplies ActualQty; any other value, null included, multiplies TransferQty.
            // Example: price 4, ActualQty 24 and TransferQty 2 give 96 with flag "0" and 8
            // otherwise.
            get { return (UnitBarcodeFlag == "0") ? RetailPrice * ActualQty : RetailPrice * TransferQty; }
        }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式"), Derive("b.SellWay")]
        public string SellWay { get; set; }
        /// <summary>
        /// 是否有辅单位标识
        /// </summary>
        [Derive(@"case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
		#endregion Model
	}
}
