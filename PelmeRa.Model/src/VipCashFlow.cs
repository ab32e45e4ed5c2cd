/*
 * Maps one row of a member card's stored-value and consumption ledger, keyed by FlowId and listed
 * newest OperDate first. The JoinTables clause resolves the store name from Branch (alias b) and
 * the salesperson's name from the operator table (alias c) for the two Derive properties. The
 * amount fields are plain stored values that this class never combines or checks.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 会员储值消费流水
    /// </summary>
    [Desc("会员卡储值消费流水")]
    [Table("VipCashFlow")]
    [JoinTables(@"left join Branch b on b.Id = a.BranchId
                  left join operator c on c.Id = a.SalesMan")]
    [OrderBy(" a.OperDate desc ")]
    public class VipCashFlow : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [Desc("会员卡号")]
        public string VipId { get; set; }
        [Desc("实际金额")]
        public double AcqtualAmt { get; set; }
        [Desc("赠送金额")]
        public double PresentAmt { get; set; }
        [Desc("付款金额")]
        public double PayAmt { get; set; }
        [Desc("结余金额")]
        public double BalanceAmt { get; set; }
        [Desc("操作类型")]
        public string Type { get; set; }
        [Desc("操作员")]
        public string OperId { get; set; }
        [Desc("操作日期")]
        public DateTime OperDate { get; set; }
        [Desc("门店")]
        public string BranchId { get; set; }
        [Desc("门店")]
        [Derive("b.Name")]
        public string BranchName { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("单据号")]
        public string SheetId { get; set; }
        /// <summary>
        /// ItemId and UseCounter record a service item and a use count on the same row as the
        /// amounts. Nothing here ties the count to any amount.
        /// </summary>
        [Desc("服务类项目")]
        public string ItemId { get; set; }
        [Desc("使用次数")]
        public int UseCounter { get; set; }
        [Desc("业务员Id")]
        public string SalesMan { get; set; }
        [Desc("业务员")]
        [Derive("c.Name")]
        public string SalesManName { get; set; }
    }
}
