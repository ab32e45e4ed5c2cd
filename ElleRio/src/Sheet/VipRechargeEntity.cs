using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    #region ssc 1264 会员充值
    /// <summary>
    /// A member top-up or refund document. Type "1" is a top-up and "2" is a refund. Amount,
    /// PresentAmt and PayAmt are separate doubles, and nothing in this class ties them together.
    /// Each DataMember goes on the wire under its property name, so renaming a property breaks
    /// clients that use the old name.
    /// </summary>
    [DataContract]
    public class VipRechargeEntity
    {
        /// <summary>
        /// id
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型 1 会员储值 2 会员退款
        /// </summary>
        [DataMember]
        public string Type { get; set; }
        /// <summary>
        /// 营业点 [ss_shop] Id
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        [DataMember]
        public double PresentAmt { get; set; }
        /// <summary>
        /// 营业日期
        /// </summary>
        [DataMember]
        public string BusinessDate { get; set; }
        /// <summary>
        /// 会员 [ss_vip] Id
        /// </summary>
        [DataMember]
        public string VipId { get; set; }
        /// <summary>
        /// 操作人员 [ss_oper] Id
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        /// <summary>
        /// 操作营业点 [ss_shop] Id
        /// </summary>
        [DataMember]
        public string OperBranchId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// 充值方案 [sd_rechargescheme] Id
        /// </summary>
        [DataMember]
        public string RechargeSchemeId { get; set; }
        /// <summary>
        /// 线上充值方案 [sd_onlinerechargescheme] ID
        /// </summary>
        [DataMember]
        public string OnlineRechargeSchemeId { get; set; }
        /// <summary>
        /// 线上赠送积分
        /// </summary>
        [DataMember]
        public double OnlinePresentIntegral { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        [DataMember]
        public double PayAmt { get; set; }
        /// <summary>
        /// 充值方式
        /// </summary>
        [DataMember]
        public string TransFlag { get; set; }

        /// <summary>
        /// 单据详情
        /// </summary>
        [DataMember]
        public List<VipRechargeEntryEntity> Details { get; set; }
        /// <summary>
        /// 是否退还押金
        /// </summary>
        [DataMember]
        public string ReturnDeposit { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [DataMember]
        public string SalesMan { get; set; }
        /// <summary>
        /// 值班日期
        /// </summary>
        [DataMember]
        public DateTime DutyTime { get; set; }
        /// <summary>
        ///  限定赠送金额
        /// </summary>
        [DataMember]
        public double LimitPresentAmt { get; set; }
        /// <summary>
        /// 促销赠品列表【PromotionGiftEntity】（POS使用 电子券）
        /// </summary>
        [DataMember]
        public List<PromotionGiftEntity> Gifts { get; set; }
        /// <summary>
        /// 充值赠品明细表【RechargeSchemeItemRecordAddEntity】（POS 后队列消费用）
        /// </summary>
        [DataMember]
        public List<RechargeSchemeItemRecordAddEntity> ItemRecords { get; set; }
    }
    /// <summary>
    /// One gift line produced by a recharge scheme. SchemeId points to sd_rechargescheme and PlanId
    /// to one of its sd_rechargeschemeitem rows, so the pair identifies which gift rule was
    /// applied. OperDate is a DateTime here, whereas VipRechargeEntity.OperDate is a string, so
    /// values copied between the two need converting.
    /// </summary>
    [DataContract]
    public class RechargeSchemeItemRecordAddEntity
    {
        /// <summary>
        /// 充值方案ID sd_rechargescheme
        /// </summary>
        [DataMember]
        public string SchemeId { get; set; }

        /// <summary>
        /// 赠送方案明细ID sd_rechargeschemeitem
        /// </summary>
        [DataMember]
        public string PlanId { get; set; }

        /// <summary>
        /// 营业点ss_shop
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// 赠送货品或实物电子券 会员异常处理 （需要在后台发货）
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// 赠送数量
        /// </summary>
        [DataMember]
        public double GiveQty { get; set; }
        /// <summary>
        /// 操作员ss_oper
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        [DataMember]
        public DateTime OperDate { get; set; }
    }
    /// <summary>
    /// 收款方式
    /// </summary>
    [DataContract]
    public class VipRechargeEntryEntity
    {
        /// <summary>
        /// 支付流水
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }
        /// <summary>
        /// 单据标识
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        [DataMember]
        public string Sequence { get; set; }
        /// <summary>
        /// 支付方式 1 零售 2 批发 3 餐饮
        /// </summary>
        [DataMember]
        public string SellWay { get; set; }
        /// <summary>
        /// 收款类型 1 会员卡 2 微支付 3 支票 4 银行卡 5 现金 6 储值 7 赠送储值金额(只用于退款) 9 找零
        /// </summary>
        [DataMember]
        public string PayWay { get; set; }
        /// <summary>
        /// 会员卡资金账户 或收款账号 [ss_vipchange]、[sd_cardtype] ID
        /// </summary>
        [DataMember]
        public string CardId { get; set; }
        /// <summary>
        /// 币种[sd_coin] ID
        /// </summary>
        [DataMember]
        public string CoinId { get; set; }
        /// <summary>
        /// 币种汇率
        /// </summary>
        [DataMember]
        public double ExchangeRate { get; set; }
        /// <summary>
        /// 本位币金额
        /// </summary>
        [DataMember]
        public double PayAmt { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }

        //ssc 1271 充值业务微信与支付宝增加备注字段
        /// <summary>
        /// 新微信支付备注微信充值卡（电子券）
        /// </summary>
        [DataMember]
        public string EvtatixPayMemo { get; set; }
    }

    //ssc 1250 储值，会员卡 退货（赠送管理）
    public class VipRechargeSynEntity
    {
        /// <summary>
        /// VipRechargeSynEntity has no [DataContract], so DataContractSerializer ignores this
        /// [DataMember] and serializes every public read/write property by the POCO rules. Adding a
        /// property therefore adds it to the wire form with no attribute needed.
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
    }
    #endregion
}
