using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 采购退货单子表
    /// </summary>
    [Desc("采购退货单子表")]
    [Table("ReturningEntry")]
    [JoinTables(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = a.UnitId\r\n                   left join Returning d on d.id= a.SheetId\r\n                   left join ItemCls cl on cl.Id = b.ItemClsId\r\n                   left join ItemBrand br on br.Id = b.ItemBrandId\r\n                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId\r\n                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode \r\n                   left join ItemBarcodeUnitBranch g on a.ItemId = g.ItemId and a.Barcode = g.Barcode and d.BranchId = g.BranchId\r\n                   left join Returning h on h.Id=a.SheetId\r\n                   left join Stock i on i.BranchId = h.BranchId and i.ItemId = a.ItemId")]
    public class ReturningEntry : Entity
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
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive(@"case when rtrim(f.BarcodeName) is null then b.Name
					else case when rtrim(f.BarcodeName) = ''
							then b.Name + '('+c.Name+')'
							else f.BarcodeName
						end
				  end")]
        public string ItemName { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        [Desc("计价方式")]
        [Derive("b.ValuationFlag")]
        public string ValuationFlag { get; set; }
        /// <summary>
        /// 商品类别
        /// </summary>
        [Desc("商品类别")]
        [Derive("cl.Name")]
        public string ItemClsName { get; set; }
        /// <summary>
        /// 商品品牌
        /// </summary>
        [Desc("商品品牌")]
        [Derive("br.Name")]
        public string ItemBrandName { get; set; }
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
        /// 退货数量
        /// </summary>
        [Desc("退货数量")]
        public double ReturnQty { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 件数
        /// </summary>
        [Desc("件数")]
        public double PieceQty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double HidActualPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }
        /// <summary>
        /// 行费
        /// </summary>
        [Desc("行费")]
        public double IndustryAmt { get; set; }
        /// <summary>
        /// 件价
        /// </summary>
        [Desc("件价")]
        public double PiecePrice { get; set; }
        /// <summary>
        /// 合计
        /// </summary>
        [Desc("合计")]
        [Calc]
        public double TotalAmt { get { return this.SubAmt + this.IndustryAmt; } }
        /// <summary>
        /// 折扣
        /// </summary>
        [Desc("折扣")]
        public double ItemDiscount { get; set; }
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
        /// 库存数量
        /// </summary>
        [Desc("库存数量")]
        [Derive("i.StockQty")]
        public double StockQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 参考零售金额
        /// </summary>
        [Desc("参考零售金额")]
        public double CRetailSubAmt { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Derive("case when CRetailSubAmt is null then case when f.Barcode is null then ISNULL(e.RetailPrice,b.RetailPrice) else ISNULL(g.RetailPrice,f.RetailPrice) end else case when f.Barcode is null then CRetailSubAmt/(ReturnQty*a.UnitFactor) else CRetailSubAmt/ReturnQty end end")]
        public double CRetailPrice { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        [Derive("case when a.CRetailSubAmt is null then case when f.Barcode is null then ISNULL(e.RetailPrice,b.RetailPrice)*ReturnQty*a.UnitFactor else ISNULL(g.RetailPrice,f.RetailPrice)*ReturnQty end else a.CRetailSubAmt end")]
        public double CRetailSubAmt1 { get; set; }
        /// <summary>
        /// 未税金额
        /// </summary>
        [Desc("未税金额")]
        [Calc]
        public double UnTaxAmt { get { return this.SubAmt / (1 + this.TaxRate); } }
        /// <summary>
        /// 进销差价
        /// </summary>
        [Desc("进销差价")]
        [Calc]
        public double PriceSpread { get { return double.Parse((CRetailPrice - ActualPrice).ToString("f4")); } }

        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public string SellWay { get; set; }

        /// <summary>
        /// 未税单价
        /// </summary>
        [Desc("未税单价")]
        [Calc]
        public double UnTaxActualPrice { get { return this.ActualPrice / (1 + this.TaxRate); } }
        /// <summary>
        /// 非条码商品标志
        /// </summary>
        [Derive("case when f.Barcode is null then 0 else 1 end")]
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
