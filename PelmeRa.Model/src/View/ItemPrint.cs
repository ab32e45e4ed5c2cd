/*
 * Carries one selected item's data for printing: copy count, codes, names, size, origin, unit,
 * class, brand and supplier. It also holds retail, special, member and wholesale prices, plus
 * memo, price clerk and grade fields. It extends Entity with an integer FlowId key but declares no
 * table.
 */
using System;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.View
{
    [Desc("选择的商品信息")]
    public class ItemPrint : Entity
    {
        [PK]
        public int FlowId { set; get; }
        /// <summary>
        /// Copies to print for this item.
        /// </summary>
        [Desc("打印份数")]
        public int printCount { set; get; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        [Desc("商品名称")]
        public string ItemName { get; set; }
        [Desc("零售特价")]
        public double PromotionPrice { get; set; }
        /// <summary>
        /// Special-price start and end dates are held as text, unlike StarDate and FinishDate
        /// below. Comparing them as dates needs parsing first.
        /// </summary>
        [Desc("零售特价开始时间")]
        public string BeginDate { get; set; }
        [Desc("零售特价结束时间")]
        public string EndDate { get; set; }
        [Desc("零售价")]
        public double ReferReatailPrice { get; set; }
        [Desc("会员价")]
        public double VipPrice { get; set; }
        /// <summary>
        /// Member price levels 2 to 5 follow the base VipPrice, each as its own double.
        /// </summary>
        [Desc("会员价2")]
        public double VipPrice2 { get; set; }
        [Desc("会员价3")]
        public double VipPrice3 { get; set; }
        [Desc("会员价4")]
        public double VipPrice4 { get; set; }
        [Desc("会员价5")]
        public double VipPrice5 { get; set; }
        [Desc("会员特价")]
        public double VipPromotionPrice { get; set; }
        /// <summary>
        /// Member special-price dates are also text, like the retail special-price pair.
        /// </summary>
        [Desc("会员特价开始时间")]
        public string VipPriceBeginDate { get; set; }
        [Desc("会员特价结束时间")]
        public string VipPriceEndDate { get; set; }
        [Desc("商品简称")]
        public string SubName { get; set; }
        [Desc("助记码")]
        public string MnemonicCode { get; set; }
        [Desc("第三方编码")]
        public string ThirdPartyID { get; set; }
        [Desc("规格")]
        public string Size { get; set; }
        [Desc("产地")]
        public string ProductPlace { get; set; }
        [Desc("单位")]
        public string UnitId { get; set; }
        [Desc("单位名称")]
        public string UnitName { get; set; }
        [Desc("保质期")]
        public int ShelfLife { get; set; }
        [Desc("类别编码")]
        public string ItemClsId { get; set; }
        [Desc("类别名称")]
        public string ItemClsName { get; set; }
        [Desc("品牌编码")]
        public string ItemBrandId { get; set; }
        [Desc("品牌名称")]
        public string ItemBrandName { get; set; }
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        [Desc("供应商名称")]
        public string SupplierName { get; set; }
        [Desc("打印日期")]
        public string printDate { get; set; }
        [Desc("备注1")]
        public string Memo { get; set; }
        [Desc("备注2")]
        public string Memo2 { get; set; }
        [Desc("备注3")]
        public string Memo3 { get; set; }
        [Desc("物价员")]
        public string Oper { get; set; }
        /// <summary>
        /// Minimum wholesale quantity is kept as text, while the matching SalesPrice is a double.
        /// </summary>
        [Desc("起批数")]
        public string SalesMun { get; set; }
        [Desc("批发惠价")]
        public double SalesPrice { get; set; }
        /// <summary>
        /// A DateTime pair that keeps the DateTime default until it is set.
        /// </summary>
        [Desc("开始日期")]
        public DateTime StarDate { get; set; }
        [Desc("结束时间")]
        public DateTime FinishDate { get; set; }
        [Desc("等级")]
        public int Grade { get; set; }
    }
}
