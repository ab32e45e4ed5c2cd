/*
 * Defines a member class with its rules for points, stored value, discounts, upgrades, downgrades
 * and paid-membership perks, as one mapped entity. The JoinTables clause joins VipCls to itself
 * three times, for the upgrade, downgrade and expiry-downgrade targets. It also resolves
 * price-type, preferential-type and card-flag names from dictionaries. Three child lists, two of
 * gifts and one of rebate settings, go through the base Entity's GetChildren and SetChildren under
 * per-property keys.
 */
using System.Collections.Generic;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Model.Vip;

namespace PelmeRa.Model
{
    /// <summary>
    /// 会员类型
    /// </summary>
    [Desc("会员类别")]
    [Table("VipCls")]
    [JoinTables(@" left join VipCls b on b.Id = a.HigherId 
                   left join VipCls f on f.Id = a.DownVipClsId 
                   left join VipCls g on g.Id = a.OverDownVipClsId 
                   left join Dict:PriceType c on c.Id = a.PriceType 
                   left join Dict:PreferentialType d on d.Id = a.PreferentialType 
                   left join Dict:VipClsCardFlag e on e.Id = a.VipClsCardFlag")]
    public class VipCls : Entity
    {
        [PK]
        [Desc("类别编码")]
        public string Id { get; set; }
        [Desc("类别名称")]
        public string Name { get; set; }
        [Desc("是否积分")]
        [CharBool]
        public bool IntegralFlag { get; set; }
        [Desc("是否储值")]
        [CharBool]
        public bool SavingFlag { get; set; }
        [Desc("是否优惠")]
        [CharBool]
        public bool PreferentialFlag { get; set; }
        [Desc("优惠类型")]
        public string PreferentialType { get; set; }
        [Desc("优惠类型")]
        [Derive("d.Name")]
        public string PreferentialTypeName { get; set; }
        [Desc("折扣")]
        public double Discount { get; set; }
        [Desc("押金")]
        public double Deposit { get; set; }
        [Desc("价格")]
        public string PriceType { get; set; }
        [Desc("价格")]
        [Derive("c.Name")]
        public string PriceTypeName { get; set; }
        /// <summary>
        /// Holds another VipCls id. Its name is read back through self-join alias b, so HigherName
        /// has no value when the id matches no class.
        /// </summary>
        [Desc("升级后类别")]
        public string HigherId { get; set; }
        [Desc("升级后类别")]
        [Derive("b.Name")]
        public string HigherName { get; set; }
        [Desc("累计销售额升级")]
        public double LimitConsAmt { get; set; }
        [Desc("累计积分升级")]
        public double LimitConsIntegral { get; set; }
        [Desc("一次性消费金额升级")]
        public double OneLimitConsAmt { get; set; }
        [Desc("消费达到?元才积分")]
        public double IntegralCondition { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 卡类型
        /// </summary>
        [Desc("卡类型")]
        public string VipClsCardFlag { get; set; }

        [Desc("卡类型")]
        [Derive("e.Name")]
        public string VipClsCardFlagName { get; set; }
        [Desc("是否全部机构权限")]
        public string SuperBranchGrantFlag { get; set; }
        /// <summary>
        /// Pairs with SuperBranchGrantFlag above, as ItemClsId and ItemClsName further down pair
        /// with SuperItemClsGrantFlag. All four are marked Calc rather than mapped through a Derive
        /// expression.
        /// </summary>
        [Calc]
        [Desc("指定机构")]
        public string BranchId { get; set; }
        [Calc]
        [Desc("指定机构名称")]
        public string BranchName { get; set; }
        [Desc("是否全部商品类别权限")]
        public string SuperItemClsGrantFlag { get; set; }
        [Calc]
        [Desc("指定商品类别")]
        public string ItemClsId { get; set; }
        [Calc]
        [Desc("指定商品类别名称")]
        public string ItemClsName { get; set; }
        /// <summary>
        /// The usage window is kept as strings, not times, so comparing it with a clock value needs
        /// parsing first.
        /// </summary>
        [Desc("开始使用时间")]
        public string BeginTime { get; set; }
        [Desc("结束使用时间")]
        public string EndTime { get; set; }
        [Desc("退卡标识")]        
        public string ReturnCardFlag { get; set; }
        [Desc("折扣类型")]
        public string DiscountType { get; set; }
        [Desc("消费类型")]
        public string ConsumptionType { get; set; }
        [Desc("是否允许前台开卡")]
        [CharBool]
        public bool IsPosOpenCard { get; set; }
        [Desc("年累计消费不足?元")]
        public double DownAmount { get; set; }
        /// <summary>
        /// Target class for the yearly-spend downgrade tied to DownAmount. Its name comes from
        /// self-join alias f.
        /// </summary>
        [Desc("降级后类别")]
        public string DownVipClsId { get; set; }
        [Desc("降级后类别")]
        [Derive("f.Name")]
        public string DownVipClsName { get; set; }
        /// <summary>
        /// 付费会员标识1启用
        /// </summary>
        [Desc("付费会员")]
        public string PaidFlag { get; set; }

        /// <summary>
        /// True only when PaidFlag is exactly "1"; null, empty, "0" or "1 " all give false. The
        /// empty setter discards assignments, so the value always follows PaidFlag.
        /// </summary>
        [Desc("付费会员")]
        [Calc]
        public bool IsPaidFlag { 
            get {
                return this.PaidFlag == "1"; }
            set { }
        }
        [Desc("每月赠券")]
        [CharBool]
        public bool GiftTicketFlag { get; set; }
        /// <summary>
        /// 开卡礼包
        /// </summary>
        [Desc("开卡礼包")]
        [CharBool]
        public bool OpenCardGiftFlag { get; set; }
        /// <summary>
        /// 购物返利
        /// </summary>
        [Desc("购物返利")]
        [CharBool]
        public bool ShoppingRebateFlag { get; set; }

        [Desc("返利比例")]
        public double ShoppingRebateRate { get; set; }
        [Desc("返利上限")]
        public double ShoppingRebateAmt { get; set; }
        [Desc("返利方式")]
        public string RebateType { get; set; }   
        [Desc("返利范围设置")]
        public string RebateScopeType { get; set; }  
        [Desc("会费")]
        public double VipFee { get; set; }
        [Desc("有效期")]
        public int Validity { get; set; }
        [Desc("消费限额")]
        public double MaxConsAmt { get; set; }
        /// <summary>
        /// Class a member drops to when the card expires. It is named through self-join alias g,
        /// the third self-join after b and f.
        /// </summary>
        [Desc("到期后降级的会员类型")]
        public string OverDownVipClsId { get; set; }
        [Derive("g.Name")]
        public string OverDownVipClsName { get; set; }
        [Desc("开卡礼包-赠送金额启用")]
        [CharBool]
        public bool PresentAmtFlag { get; set; }
        [Desc("开卡礼包-赠送金额")]
        public double PresentAmt { get; set; }
        [Desc("开卡礼包-赠送积分启用")]
        [CharBool]
        public bool PresentIntegralFlag { get; set; }
        [Desc("开卡礼包-赠送积分")]
        public double PresentIntegral { get; set; }
        [Desc("开卡礼包-赠送礼券启用")]
        [CharBool]
        public bool PresentGiftFlag { get; set; }
        [Desc("购物返利-积分折算比例")]
        public double IntegralRate { get; set; }
        [Desc("赠送金额规则-类型")]
        public string GiftAmtRuleType { get; set; }
        [Desc("赠送金额规则-结算金额满")]
        public string GiftAmtRuleFull { get; set; }
        [Desc("赠送金额规则-可用赠送金额")]
        public string GiftAmtRuleGive { get; set; }
        /// <summary>
        /// GiftAmtRuleFull and GiftAmtRuleGive are strings, while this payment percentage is a
        /// double. The threshold and give amounts therefore need converting before any arithmetic
        /// with it.
        /// </summary>
        [Desc("赠送金额规则-最高支付比例")]
        public double GiftAmtRulePct { get; set; }
        [Desc("累计消费时间月升级")]
        public int RecentAmtUpMonth { get; set; }
        [Desc("累计积分时间月升级")]
        public int RecentIntegralUpMonth { get; set; }
        [Desc("会员降级计算时间类型")]
        public string DownDataType { get; set; }
        [Desc("累计积分时间月降级")]
        public int RecentDownMonth { get; set; }

        /// <summary>
        /// 开卡礼包
        /// </summary>
        [OneToMany("VipClsId")]
        public List<PaidVipSendGift> Gifts1
        {
            get
            {
                return GetChildren<PaidVipSendGift>("Gifts1");
            }
            set
            {
                SetChildren("Gifts1", value);
            }
        }

        /// <summary>
        /// Shares element type PaidVipSendGift and the VipClsId link with Gifts1. In the
        /// GetChildren and SetChildren calls, the two lists are told apart only by the key strings
        /// "Gifts1" and "Gifts2".
        /// </summary>
        [OneToMany("VipClsId")]
        public List<PaidVipSendGift> Gifts2
        {
            get
            {
                return GetChildren<PaidVipSendGift>("Gifts2");
            }
            set
            {
                SetChildren("Gifts2", value);
            }
        }

        /// <summary>
        /// 返利详情
        /// </summary>
        [OneToMany("VipClsId")]
        public List<PaidVipRebateSet> Details
        {
            get
            {
                return GetChildren<PaidVipRebateSet>("Details");
            }
            // Unlike PurchaseOrder.Details, this child list has a setter. It hands the whole
            // replacement list to SetChildren under "Details".
            set
            {
                SetChildren("Details", value);
            }
        }
    }
}
