using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    ///	表名称: RechargeSchemeManage
    ///	描述:充值赠送方案
    /// </summary>
    [DataContractAttribute]
    public class RechargeSchemeManageEntity
    {

        /// <summary>
        /// 给WS用,获取方案详细描述
        /// </summary>
        [DataMemberAttribute]
        public string Func { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        [DataMemberAttribute]
        public string SheetFlowId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [DataMemberAttribute]
        public string BranchId { get; set; }

        /// <summary>
        /// 会员类型
        /// </summary>
        [DataMemberAttribute]
        public string VipClsIdStr { get; set; }

        /// <summary>
        /// 方案编号
        /// </summary>
        [DataMemberAttribute]
        public string SchemeId { get; set; }

        /// <summary>
        /// 方案名称
        /// </summary>
        [DataMemberAttribute]
        public string SchemeName { get; set; }

        /// <summary>
        /// 会员类型
        /// </summary>
        [DataMemberAttribute]
        public string VipClsId { get; set; }

        /// <summary>
        /// 充值金额
        /// </summary>
        [DataMemberAttribute]
        public string RechargeAmt { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        [DataMemberAttribute]
        public string PresentAmt { get; set; }

        /// <summary>
        /// 有效期标识,0:赠送30天,1:有效期,2:永久,
        /// </summary>
        [DataMemberAttribute]
        public string Validate { get; set; }

        /// <summary>
        /// 生效日期
        /// </summary>
        [DataMemberAttribute]
        public string BeginDate { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        [DataMemberAttribute]
        public string EndDate { get; set; }

        /// <summary>
        /// 限制商品
        /// </summary>
        [DataMemberAttribute]
        public string ItemId { get; set; }

        /// <summary>
        /// 限制使用次数
        /// </summary>
        [DataMemberAttribute]
        public string UseCounter { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMemberAttribute]
        public string Memo { get; set; }

        /// <summary>
        /// 有效标识
        /// </summary>
        [DataMemberAttribute]
        public string EffectFlag { get; set; }

        /// <summary>
        /// 会员卡标识
        /// </summary>
        [DataMemberAttribute]
        public string VipClsCardFlag { get; set; }

        /// <summary>
        /// 赠送方式
        /// </summary>
        [DataMemberAttribute]
        public string PresentType { get; set; }

        /// <summary>
        /// 赠送积分数量
        /// </summary>
        [DataMemberAttribute]
        public string PresentIntegral { get; set; }

        /// <summary>
        /// 赠送优惠劵类型
        /// </summary>
        [DataMemberAttribute]
        public string GiftTicketClsId { get; set; }

        /// <summary>
        /// 赠送优惠劵有效期标识
        /// </summary>
        [DataMemberAttribute]
        public string GiftValidPeriodFlag { get; set; }

        /// <summary>
        /// 赠送优惠劵开始日期
        /// </summary>
        [DataMemberAttribute]
        public string GiftBeginDate { get; set; }

        /// <summary>
        /// 赠送优惠劵结束日期
        /// </summary>
        [DataMemberAttribute]
        public string GiftEndDate { get; set; }

        /// <summary>
        /// 赠送优惠劵开始有效天数
        /// </summary>
        [DataMemberAttribute]
        public string GiftBeginValidDays { get; set; }

        /// <summary>
        /// 赠送优惠劵有效天数
        /// </summary>
        [DataMemberAttribute]
        public string GiftValidDays { get; set; }

        /// <summary>
        /// 赠送短信模板
        /// </summary>
        [DataMemberAttribute]
        public string MessageTemplate { get; set; }

        /// <summary>
        /// 现金赠送
        /// </summary>
        [DataMemberAttribute]
        public bool CashFlag { get; set; }

        /// <summary>
        /// 优惠劵赠送
        /// </summary>
        [DataMemberAttribute]
        public bool GiftTicketFlag { get; set; }

        /// <summary>
        /// 积分赠送
        /// </summary>
        [DataMemberAttribute]
        public bool IntegralFlag { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        [DataMemberAttribute]
        public int GiftNumber { get; set; }

        /// <summary>
        /// 限制项目类型
        /// </summary>
        [DataMemberAttribute]
        public int ItemFlag { get; set; }

        /// <summary> 
        /// 设置分期付款
        /// </summary>
        [DataMemberAttribute]
        public string IsStaging { get; set; }

        /// <summary>
        /// 分期付款月数
        /// </summary>
        [DataMemberAttribute]
        public int Staging { get; set; }

        /// <summary>
        /// 限制条件,Y:使用限制,N:不使用限制
        /// </summary>
        [DataMemberAttribute]
        public string Islimit { get; set; }

        /// <summary>
        /// 积分赠送方式
        /// </summary>
        [DataMemberAttribute]
        public string IntegralType { get; set; }

        /// <summary>
        /// 积分赠送比率
        /// </summary>
        [DataMemberAttribute]
        public double IntegralRate { get; set; }

        /// <summary>
        /// 限制使用次数
        /// </summary>
        [DataMemberAttribute]
        public int LimitTimes { get; set; }

        /// <summary>
        /// 表体 , 台湾解决方案版
        /// </summary>
        [DataMemberAttribute]
        public List<RechargeSchemeEntityEntity> Details { get; set; }

        /// <summary>
        /// 方案对应会员计划ID , 泰国专版
        /// </summary>
        [DataMemberAttribute]
        public string PlanId { get; set; }
    }
}
