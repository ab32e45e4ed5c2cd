using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 赠送入库单子表
    /// </summary>
    [Desc("赠送入库单子表")]
    [Table("PresentEntryEntry")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = a.UnitId\r\n                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode\r\n                   left join PresentEntry g on g.Id=a.SheetId\r\n                   left join Stock h on h.BranchId = g.BranchId and h.ItemId = a.ItemId")]
    public class PresentEntryEntry : Entity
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
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }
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
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor { get; set; }
        /// <summary>
        /// 收货数量
        /// </summary>
        [Desc("收货数量")]
        public double ReceiveQty { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        [Desc("原价")]
        public double OriginalPrice { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        [Desc("税率")]
        public double TaxRate { get; set; }
        /// <summary>
        /// 进项税率
        /// </summary>
        [Desc("进项税率")]
        public double InTaxRate { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        [Desc("有效期")]
        public DateTime ValidityDate { get; set; }
        /// <summary>
        /// 库存数量
        /// </summary>
        [Desc("库存数量")]
        [Derive("h.StockQty")]
        public double StockQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }
        /// <summary>
        /// 保质天数
        /// </summary>
        [Desc("保质天数")]
        [Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }

        /// <summary>
        /// 保质期
        /// </summary>
        [Desc("保质期")]
        public DateTime ValidDate { get; set; }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public string SellWay { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        public double RetailPrice { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        public double RetailAmt { get; set; }
        /// <summary>
        /// 非条码商品标志
        /// </summary>
        [Derive("case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
        /// <summary>
        /// 批次管理标识
        /// </summary>
        [Desc("批次管理标识")]
        [Derive("b.BatchMGTFlag")]
        public string BatchMGTFlag { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public string BatchId { get; set; }
    }
}
