/*
 * Carries a VIP discount type together with two VipClsDiscount lists, one by member category and
 * one by brand, as a settings view model.
 */
using System.Collections.Generic;
using PelmeRa.Model.Vip;

namespace PelmeRa.Web.ViewModel.Vip
{
    public class VipDiscountSetting
    {
        /// <summary>
        /// 折扣类型
        /// </summary>
        public string VipDiscountType { get; set; }

        /// <summary>
        /// 会员分类折扣
        /// </summary>
        public List<VipClsDiscount> VipClsDiscountList { get; set; }

        /// <summary>
        /// 会员品牌折扣
        /// </summary>
        public List<VipClsDiscount> VipBrandDiscountList { get; set; }
    }
}
