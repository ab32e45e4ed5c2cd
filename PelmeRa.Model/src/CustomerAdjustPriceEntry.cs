using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户商品价格调价单子表
    /// </summary>
    [Desc("客户商品价格调价单子表")]
    [Table("CustomerAdjustPriceEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Dict:CustomerItemPrice_PriceFlag y on y.Id = a.PriceFlag")]
    public class CustomerAdjustPriceEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编码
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
        /// 条码
        /// </summary>
        [Derive("b.Barcode")]
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive("b.Name")]
        [Desc("商品名称")]
        public string ItemName { get; set; }
        /// <summary>
        /// 原批发价
        /// </summary>
        [Desc("原批发价")]
        public double SalesPrice { get; set; }
        /// <summary>
        /// 基准价
        /// </summary>
        [Desc("基准价")]
        public string JZPrice { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }
        /// <summary>
        /// 价格类别
        /// </summary>
        [Desc("价格类型")]
        public string PriceFlag { get; set; }
        /// <summary>
        /// 价格类别
        /// </summary>
        [Desc("价格类型")]
        [Derive("y.name")]
        public string CustomerItemPrice_PriceFlag { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        [Desc("折扣")]
        [Precision(4)]
        public double Discount { get; set; }
        /// <summary>
        /// 新批发价
        /// </summary>
        [Desc("新批发价")]
        public double PreferentialPrice { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
