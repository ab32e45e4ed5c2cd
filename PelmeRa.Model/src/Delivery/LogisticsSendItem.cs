/*
 * Maps logistics dispatch sheets sent from a distribution center, with type, creator, branch and
 * approver names joined in; their lines link through SheetId and are read through GetChildren.
 */
using System;
using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    /// <summary>
    /// The user filter text names DCBranchId and also carries the condition ApproveFlag='1', so
    /// wherever that filter is applied only approved sheets pass.
    /// </summary>
    [Desc("物流发货单"), Table("LogisticsSendItem")]
    [UserFilter("a.DCBranchId and a.ApproveFlag='1'")]
    [JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Operator f on f.Id = a.OperId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Branch e on e.Id = a.DCBranchId 
                   left join Operator h on h.Id = a.ApproveOper")]
    [OrderBy(" a.OperDate desc ")]
    public class LogisticsSendItem : Entity
    {
        [PK, Desc("单据编码")]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("单据类型"), Derive("b.SheetName")]
        public string TypeName { get; set; }
        [Desc("配送中心ID")]
        public string DCBranchId { get; set; }
        /// <summary>
        /// BranchId and BranchName have no join behind them, and nothing in this class fills them.
        /// </summary>
        [Desc("收货机构ID"), Calc]
        public string BranchId { get; set; }
        [Desc("收货机构名称"), Calc]
        public string BranchName { get; set; }
        /// <summary>
        /// Builds "[id]name" from the trimmed branch id and name, so id "01 " and name "Center"
        /// give "[01]Center". Under default SQL Server null handling, a missing branch name makes
        /// the whole value null.
        /// </summary>
        [Desc("配送中心名称"), Derive("'['+rtrim(a.DCBranchId)+']'+rtrim(e.Name)")]
        public string DCBranchName { get; set; }
        [Desc("物流单号")]
        public string LogisticsId { get; set; }
        [Desc("发货日期")]
        public DateTime SendItemDate { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人"), Derive("f.Name")]
        public string OperName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("制单机构"), Derive("g.Name")]
        public string OperBranchName { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人"), Derive("h.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("多级审核")]
        public string StageId { get; set; }
        [OneToMany("SheetId")]
        public List<LogisticsSendItemEntry> Details { get { return base.GetChildren<LogisticsSendItemEntry>("Details"); } }
    }
}
