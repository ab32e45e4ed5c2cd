/*
 * Maps one row per scheduled installment of a recharge present. Each row references a VipRecharge
 * by RechargeId, a RechargeScheme by RechargeSchemeId and a member by VipId. It holds the
 * installment number Staging, the total and per-installment present amounts, and both the
 * scheduled and the actual date. Scheme, member, member-class and branch names come from joined
 * tables rather than being stored.
 */
namespace PelmeRa.Model.Vip
{
    using System;
    using LanteTec.Model;



    [Desc("充值分期返还查询")]
    [Table("RechargeStagingLimitFlow")]
    [JoinTables(" left join Vip on vip.Id=a.VipId\r\n" +
        "\t\t\t\t\t\tleft join VipCls on VipCls.Id=vip.VipClsId\r\n" +
        "\t\t\t\t\t\tleft join Branch on vip.BranchId=Branch.Id\r\n" +
        "\t\t\t\t\t\tleft join VipRecharge on VipRecharge.Id=a.RechargeId\r\n" +
        "\t\t\t\t\t\tleft join RechargeScheme on RechargeScheme.Id=a.RechargeSchemeId\r" +
        "\n" +
        "                    ")]
    public class RechargeStagingLimitFlow : Entity
    {

        [PK()]
        [Desc("流水号")]
        public double FlowId
        {
            get;
            set;
        }

        [Desc("充值单号")]
        public string RechargeId
        {
            get;
            set;
        }

        [Desc("套餐ID")]
        public string RechargeSchemeId
        {
            get;
            set;
        }
        [Desc("套餐名称")]
        [Derive("RechargeScheme.Name")]
        public string RechargeSchemeName
        {
            get;
            set;
        }

        [Desc("会员ID")]
        public string VipId
        {
            get;
            set;
        }

        [Desc("会员姓名")]
        [Derive("Vip.Name")]
        public string VipName
        {
            get;
            set;
        }

        [Desc("会员姓名")]
        [Derive("VipCls.Name")]
        public string VipClsName
        {
            get;
            set;
        }

        [Desc("发卡机构编码")]
        [Derive("Branch.Id")]
        public string BranchId
        {
            get;
            set;
        }

        [Desc("发卡机构名称")]
        [Derive("Branch.Name")]
        public string BranchName
        {
            get;
            set;
        }

        [Desc("当前期数")]
        public int Staging
        {
            get;
            set;
        }

        [Desc("总赠送金额")]
        public double PresentAmount
        {
            get;
            set;
        }

        [Desc("本期赠送金额")]
        public double PresentStagingAmount
        {
            get;
            set;
        }

        [CharBool()]
        [Desc("启用专项")]
        public bool IsLimit
        {
            get;
            set;
        }

        [Desc("实际赠送时间")]
        public System.DateTime OperDate
        {
            get;
            set;
        }

        [Desc("赠送日期")]
        public System.DateTime StagingDate
        {
            get;
            set;
        }

        [Desc("状态")]
        public string Status
        {
            get;
            set;
        }

        /// <summary>
        /// Status '1' maps to 已赠送 (presented) and '9' to 已作废 (voided). Any other value, including
        /// NULL, maps to 未赠送 (not presented). The text is computed in SQL and is not stored.
        /// </summary>
        [Desc("赠送状态")]
        [Derive("(case a.Status when '1' then '已赠送' when '9' then '已作废' else '未赠送' end )")]
        public string StatusName
        {
            get;
            set;
        }

        [CharBool()]
        [Desc("是否发送消息")]
        public bool SendMsgFlag
        {
            get;
            set;
        }

        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }
    }
}
