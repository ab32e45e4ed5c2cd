/*
 * Describes a revenue-split plan in three entity classes: the plan header, its split rules for
 * each payment item, and its receiving branches. The rule and branch rows tie back to the header
 * through their SheetId. Each Derive expression reads the aliases that JoinTables adds around main
 * alias a, turning stored codes and ids into display names. Calc members have no Derive expression
 * in this file.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using System.Xml.Serialization;

namespace PelmeRa.Model.Account
{
    [Table("EvtatixLedgerPlan")]
    [Desc("分账方案")]
    [OrderBy(" a.OperDate desc ")]
    [JoinTables(@" 
                   left join Dict:BranchFlag e on e.Id = a.BranchFlag 
                   left join Operator b on b.Id = a.OperId 
                    left join Branch d on d.Id = a.PaymentBranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                ")]
    [UserFilter("a.OperBranchId")]
    public class EvtatixLedgerPlan : Entity
    {



        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("方案名称")]
        public string Name { get; set; }

        [Desc("业务类型")]
        public string SheetType { get; set; }

        [Desc("分账类型")]
        public string LedgerType { get; set; }

        /// <summary>
        /// A LedgerType equal to the number 0 gives the takings-split label. Any other value, null
        /// included, gives an empty string.
        /// </summary>
        [Desc("分账类型")]
        [Derive("case when(a.LedgerType=0) then '营业款分账' else '' end")]
        public string LedgerTypeName { get; set; }

        [Desc("分账方式")]
        public string LedgerWay { get; set; }

        /// <summary>
        /// LedgerWay '0' maps to the manual-split label and '1' to the automatic-split label;
        /// anything else gives an empty string.
        /// </summary>
        [Desc("分账方式")]
        [Derive("case a.LedgerWay when '0' then '手动分账' when '1' then '自动分账' else '' end")]
        public string LedgerWayName { get; set; }


        [Desc("起始日期")]
        public DateTime BeginDate { get; set; }

        [Desc("结束日期")]
        public DateTime EndDate { get; set; }


        [Desc("付款机构")]
        public string PaymentBranchId { get; set; }

        [Derive("d.Name")]
        public string PaymentBranchName { get; set; }

        [Desc("机构范围状态")]
        public string BranchFlag { get; set; }


        [Desc("机构范围状态")]
        [Derive("e.Name")]
        public string BranchFlagName { get; set; }

        [Desc("手续费扣除方式")]
        public string ServiceFeeFlag { get; set; }

        [Derive("case a.ServiceFeeFlag when '0' then '付款方' when '1' then '收款方' else '' end")]
        public string ServiceFeeFlagName { get; set; }


        [Desc("分账周期")]
        public string LedgerCycle { get; set; }

        [Desc("分账周期天数")]
        public int LedgerTime { get; set; }

        [Desc("启用状态")]
        public string EffectFlag { get; set; }


        /// <summary>
        /// The else branch falls back to the not-enabled label, so a null or unknown EffectFlag
        /// reads the same as '0'. The value '2' is the stopped state.
        /// </summary>
        [Derive("case a.EffectFlag when '0' then '未启用' when '1' then '已启用' when '2' then '已停用'  else '未启用' end")]
        public string EffectFlagName { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        [Desc("多级审核")]
        [Calc()]
        public string StageName { get; set; }

        [Desc("最后执行日期")]
        public DateTime LastLedgerDate { get; set; }

        [Desc("最后执行成功日期")]
        public DateTime LastExecuteSuccessDate { get; set; }


        /// <summary>
        /// Style 120 renders yyyy-mm-dd hh:mi:ss, and varchar(10) keeps only the date part. isnull
        /// turns a null date into the same value as '', so the comparison fails and the result is
        /// empty.
        /// </summary>
        [Derive(@"case when isnull(a.LastLedgerDate,'') <> ''  then CONVERT(varchar(10), a.LastLedgerDate, 120)  else '' end")]
        public string LastLedgerDateFormat { get; set; }

        [Desc("上一次结算交易日起始时间")]
        public DateTime BusinessBeginDate { get; set; }

        [Desc("上一次结算交易日结束时间")]
        public DateTime BusinessEndDate { get; set; }


        /// <summary>
        /// Gives the begin and end dates, each cut to yyyy-mm-dd and joined by a tilde. If either
        /// date is null, the result is an empty string.
        /// </summary>
        [Derive(@"case when isnull(a.BusinessBeginDate,'') <> '' and isnull(a.BusinessEndDate,'') <> '' then CONVERT(varchar(10), a.BusinessBeginDate, 120)+'~'+CONVERT(varchar(10), a.BusinessEndDate, 120)  else '' end")]
        public string BusinessDateFormat { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }


        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool()]
        public bool ApproveFlag { get; set; }



        /// <summary>
        /// Like StageName, these Calc members have no column expression in this class.
        /// </summary>
        [Calc()]
        [Desc("是否所有机构权限")]
        public string SuperGrantFlag { get; set; }


        [Calc()]
        [Desc("收款机构Id")]
        public string ReceiveBranchIds { get; set; }

        [Calc()]
        [Desc("收款机构名称")]
        public string ReceiveBranchNames { get; set; }

        [Calc()]
        [Desc("收款机构选中项")]
        public int ReceiveBranchSelectQty { get; set; }



        /// <summary>
        /// Holds EvtatixLedgerPlanEntry rows whose SheetId equals this plan's Id. There is no
        /// setter; the list is read through GetChildren under the key "Details".
        /// </summary>
        [OneToMany("SheetId")]
        public List<EvtatixLedgerPlanEntry> Details
        {
            get { return GetChildren<EvtatixLedgerPlanEntry>("Details"); }
        }

        [OneToMany("SheetId")]
        public List<EvtatixLedgerReceiveBranch> ReceiveBranchs
        {
            get { return GetChildren<EvtatixLedgerReceiveBranch>("ReceiveBranchs"); }
        }






    }


    /// <summary>
    /// Each row is one split rule for one payment item of a plan. Alias b joins Payment on
    /// PayWayCode to supply PayWayName.
    /// </summary>
    [Table("EvtatixLedgerPlanEntry")]
    [Desc("分账方案明细表")]
    [JoinTables(@" left join Payment b on a.PayWayCode = b.id ")]
    public class EvtatixLedgerPlanEntry : Entity
    {


        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("款项")]
        public string PayWayCode { get; set; }

        [Derive("b.Name")]
        public string PayWayName { get; set; }

        [Desc("类型")]
        public string RuleType { get; set; }

        /// <summary>
        /// Only RuleType '0', the proportional split, has a label; other types show empty.
        /// </summary>
        [Desc("类型名称")]
        [Derive("case when(a.RuleType='0') then '按比例分账' else '' end")]
        public string RuleTypeName { get; set; }


        [Desc("比例")]
        public double LedgerRate { get; set; }


        [Calc()]
        [Desc("比例名称")]
        public string LedgerRateName { get; set; }

        [Desc("手续费费率")]
        public double ServiceFeeRate { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }




    }


    /// <summary>
    /// Each row is one receiving branch of a plan, linked by SheetId. BranchName is stored in the
    /// row itself and is not joined from Branch.
    /// </summary>
    [Table("EvtatixLedgerReceiveBranch")]
    [Desc("分账收款方")]
    public class EvtatixLedgerReceiveBranch : Entity
    {


        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("机构名称")]
        public string BranchName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }




    }
}
