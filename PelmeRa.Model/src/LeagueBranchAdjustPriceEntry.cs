using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 加盟商品价格调整单子表
    /// </summary>
    [Desc("加盟商品价格调价单子表")]
    [Table("LeagueBranchAdjustPriceEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = b.UnitId
                   left join Dict:LeagueItemPrice_PriceFlag y on y.Id = a.PriceFlag")]
    public class LeagueBranchAdjustPriceEntry : Entity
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
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Derive("b.RetailPrice")]
        public double ItemRetailPrice { get; set; }
        /// <summary>
        /// 基准价
        /// </summary>
        [Desc("基准价")]
        public double JZPrice { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("b.UnitId")]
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
        /// 价格类型
        /// </summary>
        [Desc("价格类型")]
        public string PriceFlag { get; set; }
        /// <summary>
        /// 价格类型
        /// </summary>
        [Desc("价格类型")]
        [Derive("y.name")]
        public string CustomerItemPrice_PriceFlag { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        [Desc("折扣")]
        public double Discount { get; set; }
        /// <summary>
        /// 优惠价
        /// </summary>
        [Desc("配送价")]
        public double PreferentialPrice { get { return DeliveryPrice; } set { } }
        /// <summary>
        /// 配送价
        /// </summary>
        [Desc("配送价")]
        [Derive("PreferentialPrice")]
        public double DeliveryPrice { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
