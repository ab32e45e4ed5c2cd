using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 订货单子表
    /// </summary>
    [Desc("订货单子表")]
    [Table("RetailIndentEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join Operator d on d.Id = a.AssistantId")]
    public class RetailIndentEntry : Entity
    {

        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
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
        [Derive("b.Name")]
        [Desc("商品名称")]
        public string ItemName { get; set; }
        /// <summary>
        /// 条码
        /// </summary>
        [Derive("b.Barcode")]
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品简称
        /// </summary>
        [Derive("b.SubName")]
        [Desc("商品简称")]
        public string SubName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Derive("b.UnitId")]
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Derive("c.Name")]
        [Desc("单位")]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }
        /// <summary>
        /// 前台折扣标志
        /// </summary>
        [Derive("b.POSDiscountFlag")]
        [Desc("前台折扣标志")]
        public string POSDiscountFlag { get; set; }
        /// <summary>
        /// 前台议价标志
        /// </summary>
        [Derive("b.POSBargainingFlag")]
        [Desc("前台议价标志")]
        public string POSBargainingFlag { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [Desc("数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 原价
        /// </summary>
        [Desc("原价")]
        public double OriginalPrice { get; set; }
        /// <summary>
        /// 售价
        /// </summary>
        [Desc("售价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }
        /// <summary>
        /// 营业员编号
        /// </summary>
        [Desc("营业员编号")]
        public string AssistantId { get; set; }
        /// <summary>
        /// 营业员
        /// </summary>
        [Derive("d.Name")]
        [Desc("营业员")]
        public string AssistantName { get; set; }
        /// <summary>
        /// 提成金额
        /// </summary>
        [Desc("提成金额")]
        public double CommissionAmt { get; set; }
        /// <summary>
        /// 特价标志
        /// </summary>
        [Desc("特价标志")]
        public string PromotionFlag { get; set; }
        /// <summary>
        /// 特价单据
        /// </summary>
        [Desc("促销单据")]
        public string PromotionSheet { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        [Desc("税率")]
        public double TaxRate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
