/*
 * Holds member settings for a view as auto-properties, without methods or checks. Many switches
 * are strings rather than ints, so a reader compares text, and a null or empty string is not
 * turned into a default here. Amounts and rates are doubles and day counts ints. The
 * no-physical-card rule is kept both as one composite string and as separate parts (class name,
 * prefix places, store and date flags, flow and random places) that nothing here keeps in step.
 * Lists carry card-issue types and member custom fields.
 */
using System.Collections.Generic;
using System.Web;
using PelmeRa.Bll;
using System.Web.Configuration;
using PelmeRa.Web;
using PelmeRa.Model;

namespace PelmeRa.Web.ViewModel.Vip
{
    public class ViewVipSetting
    {
        /// <summary>
        /// Region levels and lengths stay as unparsed strings.
        /// </summary>
        public string Vip_VipRegion_Levels { get; set; }
        public string Vip_VipRegion_LevelLength { get; set; }
        /// <summary>
        /// String switches: their content is whatever the filler supplies, with no restriction to
        /// values such as 0 or 1.
        /// </summary>
        public string Retail_Vip_BrowseVip_CurrentBranch { get; set; }
        public string VipPayPassWord { get; set; }
        public string Retail_Vip_Phone_NotNull { get; set; }
        public string Retail_Vip_Phone_Repeat { get; set; }
        public string Retail_Vip_IDCard_NotNull { get; set; }
        public string Vip_VipClsName_Only { get; set; }
        /// <summary>
        /// Int switch, unlike the string switches around it; it reads 0 when unset.
        /// </summary>
        public int Vip_Birthday_Remind { get; set; }
        public string Vip_OpenDeposit_Flag { get; set; }
        public string Vip_Deposit_AllowByRechargeScheme { get; set; }
        public string Vip_SelectSales_WhenRecharge { get; set; }
        public string Vip_VipRechargeCls { get; set; }
        public string Vip_DepositPrint_Flag { get; set; }
        public string Vip_OpenCarStride { get; set; }
        /// <summary>
        /// Day count held as an int; 0 when unset.
        /// </summary>
        public int Vip_ConsumItem_DayCount { get; set; }
        public string VipDepositSetPassWordWhenEmpty { get; set; }
        public string Vip_ReturnAmtIsCardAmt { get; set; }
        public string Vip_OnlineGiftTicketType { get; set; }
        public string Vip_OnlineDepositEnable { get; set; }
        //微信会员设置
        public string Vip_WxSendMsg { get; set; }
        public string Vip_WxVipPosPrint { get; set; }

        /// <summary>
        /// Amounts stored as double, a binary floating-point type, so a value such as 0.1 is not
        /// held exactly and equality comparisons on it can fail.
        /// </summary>
        public double Vip_IntroduceVipRechargeAmt { get; set; }
        public double Vip_IntroducerRewardAmt { get; set; }

        public string Vip_EnabletoViewAllBranch_SalesRecord { get; set; }
        public string Pos_VipModify_Need_MessageVerify { get; set; }
        /// <summary>
        /// Ratio and rate as doubles; nothing here limits them to any range, so negative or large
        /// values are accepted.
        /// </summary>
        public double Vip_PaymentRatio { get; set; }
        public double Vip_Deposit_PresentAmtRate { get; set; }
        public string Pos_Deposit_Need_PassWordVerify { get; set; }
        public string Pos_Deposit_Need_PrintAll { get; set; }
        public string Vip_VipManageMode_Type { get; set; }
        public string Vip_VipAutoId_Char { get; set; }
        public string Vip_VipCard_ValidBranch { get; set; }
        public string Vip_DispenseVip_Valid_Flag { get; set; }

        /// <summary>
        /// String switch read as text like the others; null until assigned.
        /// </summary>
        public string System_Vip_SnIsEncrypt { get; set; }

        #region 联名卡更换
        /// <summary>
        /// 卡类管理商品设置为专用时，会员更换卡号时是否将新卡类别设置为旧卡类别。
        /// </summary>
        public string Retail_ICCard_QuanerelProduct_Flag { get; set; }
        /// <summary>
        /// 会员更换IC卡时，使用旧卡类别
        /// </summary>
        public string VipChangeICCard_UseOldCardClass_Flag { get; set; }
        #endregion
        /// <summary>
        /// 当日发卡则新卡有效期延长多少天
        /// </summary>
        public string Vip_VipCard_ValidDate { get; set; }
        /// <summary>
        /// 有效期单位（天）
        /// </summary>
        public int Vip_VipCard_ValidDay { get; set; }
        /// <summary>
        /// 无实物卡设置
        /// </summary>
        /// eg： 1|cls07|普通无实物卡|3|true|true|5|4
        /// 值1为：门店卡类型,cls07为：门店卡类别Id|3为：位数|true是否添加发卡门店，true日期|5为：流水号|4为：随机数
        /// eg: cls07|(M)月卡|(D)日卡|3|true|true|5|4
        public string Vip_NoneMatterCardSetting { get; set; }
        /// <summary>
        /// 门店卡类型为：固定，卡类别Id:cls07
        /// </summary>
        public string Vip_NoneMatterCard_ClsName { get; set; }
        /// <summary>
        /// 门店卡类型为：固定-显示名称
        /// </summary>
        public string Vip_NoneMatterCard_ClsNameName { get; set; }
        /// <summary>
        /// 卡号规则位数,前缀:最大18位，门店卡类型为：门店-商品最大20，卡类别：15
        /// </summary>
        public string Vip_NoneMatterCard_PrdfixPlaces { get; set; }
        /// <summary>
        /// 卡号规则位数,是否加发卡门店:1位，是：1，否:2
        /// </summary>
        public bool Vip_NoneMatterCard_EnablePostStoreNum { get; set; }
        /// <summary>
        /// 卡号规则位数,日期:最大8位(26年)
        /// </summary>
        public bool Vip_NoneMatterCard_EnableDate { get; set; }
        /// <summary>
        /// 卡号规则位数,流水号最大5位(99999)
        /// </summary>
        public string Vip_NoneMatterCard_FlowPlaces { get; set; }
        /// <summary>
        /// 卡号规则位数,随机数最大8位
        /// </summary>
        public string Vip_NoneMatterCard_RandomPlaces { get; set; }
        /// <summary>
        /// 无实物卡设置的例子
        /// </summary>
        public string NoneMatterCardExample { get; set; }
        /// <summary>
        /// 无实物卡发卡类型设置
        /// </summary>
        public List<NoneMatterCardBranchVip> NoneMatterCardBranchVipClss { get; set; }

        /// <summary>
        /// 积分团
        /// </summary>
        public string IntegralGrop { get; set; }
        /// <summary>
        /// Second string beside IntegralGrop with no summary; the two are set independently.
        /// </summary>
        public string IntegralGrop2 { get; set; }
        /// <summary>
        /// 会员自定义字段设置
        /// </summary>
        public List<CustomProperty> CustomPropertySetting { get; set; }
    }
}
