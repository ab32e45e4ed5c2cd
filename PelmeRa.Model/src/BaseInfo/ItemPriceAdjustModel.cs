using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// This is a parameter holder, not a table entity. It carries separate raise switches and rates
    /// for ordinary and fresh goods, along with the item's original and current purchase price.
    /// </summary>
    public class ItemPriceAdjustModel
    {
        /// <summary>
        ///  进货价上浮是否开启
        /// </summary>
        public bool PurchasePriceRaiseRateFlag { get; set; }

        /// <summary>
        ///  进货价上浮比例
        /// </summary>
        public double PurchasePriceRaiseRate { get; set; }

        /// <summary>
        ///  生鲜进货价上浮是否开启
        /// </summary>
        public bool FreshPurchasePriceRaiseRateFlag { get; set; }

        /// <summary>
        ///  生鲜进货价上浮比例
        /// </summary>
        public double FreshPurchasePriceRaiseRate { get; set; }


        /// <summary>
        /// 商品编码
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// 原进货价
        /// </summary>
        public double OrgActualPrice { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        public double ActualPrice { get; set; }      

        /// <summary>
        /// 是否生鲜
        /// </summary>
        public string FreshFlag { get; set; }
    }
}
