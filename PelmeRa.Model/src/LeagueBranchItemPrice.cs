using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 加盟商价格管理（根据加盟商）
    /// </summary>
    [Desc("加盟商品价格管理")]
    [Table("LeagueBranchItemPrice")]
    [JoinTables(@" left join Branch c on c.Id =a.BranchId
                   left join Item b on b.Id = a.ItemId  
                   left join Unit d on d.Id = b.UnitId
                   left join Dict:LeagueItemPrice_PriceFlag y on y.Id = a.PriceFlag")]
    public class LeagueBranchItemPrice : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 加盟商
        /// </summary>
        [Desc("加盟商编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 加盟商
        /// </summary>
        [Derive("c.Name")]
        [Desc("加盟商名称")]
        public string BranchIdName { get; set; }

        /// <summary>
        /// 商品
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
        /// 单位
        /// </summary>
        [Derive("b.UnitId")]
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive("d.Name")]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }
        /// <summary>
        /// 批发价
        /// </summary>
        [Derive("b.SalesPrice")]
        [Desc("批发价")]
        public string SalesPrice { get; set; }

        /// <summary>
        /// 配送价
        /// </summary>
        [Derive("b.DeliveryPrice")]
        [Desc("配送价")]
        public string DeliveryPriceFromItem { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Derive("b.RetailPrice")]
        [Desc("零售价")]
        public string RetailPrice { get; set; }

        /// <summary>
        /// 进价
        /// </summary>
        [Derive("b.PurchasePrice")]
        [Desc("进价")]
        public string PurchasePrice { get; set; }
        /// <summary>
        /// 会员价
        /// </summary>
        [Derive("b.VipPrice")]
        [Desc("会员价")]
        public string VipPrice { get; set; }
        /// <summary>
        /// 会员价一
        /// </summary>
        [Derive("b.VipPrice2")]
        [Desc("会员价一")]
        public string VipPrice2 { get; set; }
        /// <summary>
        /// 会员价二
        /// </summary>
        [Derive("b.VipPrice3")]
        [Desc("会员价二")]
        public string VipPrice3 { get; set; }
        /// <summary>
        /// 会员价三
        /// </summary>
        [Derive("b.VipPrice4")]
        [Desc("会员价三")]
        public string VipPrice4 { get; set; }
        /// <summary>
        /// 会员价四
        /// </summary>
        [Derive("b.VipPrice5")]
        [Desc("会员价四")]
        public string VipPrice5 { get; set; }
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
        public string PreferentialPrice { get; set; }
        /// <summary>
        /// 配送价
        /// </summary>
        [Desc("配送价")]
        [Derive("DeliveryPrice")]
        public double DeliveryPrice { get; set; }
    }
}
