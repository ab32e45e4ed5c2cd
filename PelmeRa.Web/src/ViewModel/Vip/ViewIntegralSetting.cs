using System.Collections.Generic;

namespace PelmeRa.Web.ViewModel.Vip
{
    /// <summary>
    /// Points settings held as plain data, with no logic of their own. Some switches are bool, but
    /// the class and brand modes and the cash-offset flag are strings. The cash-offset limit and
    /// modulus are doubles, so fractions and negatives pass through unchecked. No list is
    /// initialized, so each is null, not empty, until set. VipBaseIntegral backs three lists and
    /// VipMultipleIntegral five, so changing either model affects all of them.
    /// </summary>
    public class ViewIntegralSetting
    {
        /// <summary>
        /// 限制促销商品是否积积分
        /// </summary>
        public bool Vip_Integral_PromotionItem { get; set; }

        /// <summary>
        /// 购买礼品券是否积积分
        /// </summary>
        public bool Vip_Integral_GiftCertificate { get; set; }

        /// <summary>
        /// 积分四舍五入圆整
        /// </summary>
        public bool Vip_Integral_Integer { get; set; }

        /// <summary>
        /// 分类积分方式
        /// </summary> 
        public string VipIntegralItemClsType { get; set; }

        /// <summary>
        /// 品牌积分方式
        /// </summary> 
        public string VipIntegralItemBrandType { get; set; }

        /// <summary>
        /// 消费积分抵现标记
        /// </summary> 
        public string Retail_IntegralChangeCash_Flag { get; set; }

        /// <summary>
        /// 消费积分抵现上限
        /// </summary> 
        public double Retail_IntegralChangeCash_Limit { get; set; }

        /// <summary>
        /// 消费积分抵现模数
        /// </summary> 
        public double Retail_IntegralChangeCash_Modulus { get; set; }

        /// <summary>
        /// 积分折算门店储值余额
        /// </summary>
        public double Vip_Intergral_ToBalance { get; set; }

        /// <summary>
        /// 积分换购实际价以零价以售价+已兑换积分
        /// </summary>
        public bool Vip_Integral_ChangePrice { get; set; }

        /// <summary>
        /// 积分基数
        /// </summary>
        public List<PelmeRa.Model.Vip.VipBaseIntegral> IntegralBaseList { get; set; }

        /// <summary>
        /// 分类积分
        /// </summary>
        public List<PelmeRa.Model.Vip.VipBaseIntegral> IntegralItemClsList { get; set; }

        /// <summary>
        /// 品牌积分
        /// </summary>
        public List<PelmeRa.Model.Vip.VipBaseIntegral> IntegralItemBrandList { get; set; }

        /// <summary>
        /// 生日倍积分
        /// </summary>
        public List<PelmeRa.Model.Vip.VipMultipleIntegral> IntegralBirthdayList { get; set; }

        /// <summary>
        /// 节假日倍积分
        /// </summary>
        public List<PelmeRa.Model.Vip.VipMultipleIntegral> IntegralHolidayList { get; set; }

        /// <summary>
        /// 时段倍积分
        /// </summary>
        public List<PelmeRa.Model.Vip.VipMultipleIntegral> IntegralPartTimeList { get; set; }

        /// <summary>
        /// VIP时段倍积分(星期)
        /// </summary>
        public List<PelmeRa.Model.Vip.VipMultipleIntegral> IntegralVipDayOfWeekList { get; set; }
        /// <summary>
        /// VIP时段倍积分(月份)
        /// </summary>
        public List<PelmeRa.Model.Vip.VipMultipleIntegral> IntegralVipDayOfMonthList { get; set; }

        /// <summary>
        /// 梯度积分比例
        /// </summary>
        public List<PelmeRa.Model.Vip.VipGradientIntegral> VipGradientIntegralList { get; set; }

    }
}
