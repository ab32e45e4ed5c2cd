/*
 * Maps one split-ledger settlement sheet to the EvtatixLedgerSettle table. It holds stored columns
 * plus display columns whose values are SQL expressions over the joined tables. The join clause
 * attaches operator, branch and pay-way rows under the aliases b, d, f, re and xpy, and the Derive
 * expressions read those aliases. Renaming an alias therefore means changing both places. Rows are
 * filtered on a.OperBranchId and listed newest OperDate first.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 分账结算单
    /// </summary>
    [Desc("分账结算单")]
    [Table("EvtatixLedgerSettle")]
    [JoinTables(@"
                   left join Operator b on b.Id = a.OperId 
                   left join Branch d on d.Id = a.PaymentBranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join Branch re on re.Id = a.ReceiveBranchId 
                   left join EvtatixLedgerPayWay xpy on xpy.PayWayCode = a.PayWayCode")]
    [UserFilter("a.OperBranchId")]
    [OrderBy(" a.OperDate desc ")]
    public class EvtatixLedgerSettle : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }
        [Desc("业务类型")]
        public string SheetType { get; set; }
        [Desc("分账结算类型")]
        public string SettleType { get; set; }
        [Desc("分账方案编码")]
        public string PlanId { get; set; }
        [Desc("分账方案名称")]
        [Derive(" case when isnull(a.PlanName,'') = '' then '手动新增' else a.PlanName end ")]
        public string PlanName { get; set; }
        [Desc("款项编码")]
        public string PayWayCode { get; set; }
        [Desc("款项名称")]
        [Derive("xpy.PayWayName")]
        public string PayWayName { get; set; }
        [Desc("付款机构")]
        public string PaymentBranchId { get; set; }
        [Desc("付款机构名称")]
        [Derive("d.Name")]
        public string PaymentBranchName { get; set; }
        /// <summary>
        /// The payer's wallet id is kept next to the branch id. ReceiveLedgerCardId below plays the
        /// same role for the receiving branch, though it has no Desc.
        /// </summary>
        [Desc("付款机构钱包Id")]
        public string PaymentLedgerCardId { get; set; }
        [Desc("收款机构")]
        public string ReceiveBranchId { get; set; }
        [Desc("收款机构")]
        [Derive("re.Name")]
        public string ReceiveBranchName { get; set; }
        public string ReceiveLedgerCardId { get; set; }
        [Desc("上一次结算交易日起始时间")]
        public DateTime BusinessBeginDate { get; set; }
        [Desc("上一次结算交易日结束时间")]
        public DateTime BusinessEndDate { get; set; }
        /// <summary>
        /// This is built only when both dates are set. Style 120 cut to varchar(10) keeps the
        /// yyyy-mm-dd part, so the result is two such dates joined by "~". Otherwise it is an empty
        /// string.
        /// </summary>
        [Derive("case when isnull(a.BusinessBeginDate,'') <> '' and isnull(a.BusinessEndDate,'') <> '' then CONVERT(varchar(10), a.BusinessBeginDate, 120)+'~'+CONVERT(varchar(10), a.BusinessEndDate, 120)  else '' end")]
        public string BusinessDateFormat { get; set; }
        [Desc("交易金额")]
        public double SheetPayAmt { get; set; }
        [Desc("分账状态")]
        public string LedgerStatus { get; set; }
        /// <summary>
        /// Codes '0' to '4' map to five status names. Any other value falls to the else branch and
        /// reads 待分账, the same as '0'; a null status does too, since it matches no when.
        /// </summary>
        [Derive("case a.LedgerStatus when '0' then '待分账' when '1' then '分账中' when '2' then '分账成功' when '3' then '分账失败' when '4' then '分账异常'  else '待分账' end")]
        public string LedgerStatusName { get; set; }
        [Desc("分账状态说明")]
        public string LedgerStatusDescription { get; set; }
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
        [CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("是否所有机构权限")]
        [Calc]
        public string SuperGrantFlag { get; set; }
        [Desc("当班日期")]
        public DateTime DutyTime { get; set; }
        [Desc("平台转账流水号")]
        public string EvtatixFlowId { get; set; }
        [Desc("业务合作方转账流水号")]
        public string PartnerFlowId { get; set; }
    }
}
