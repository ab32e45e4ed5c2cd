/*
 * Maps a transfer request header in table TransferRequest. It uses the same joins as the
 * transfer-in header plus operator X for CancelOper, and the same approval-stage lookup m, but has
 * no retail-amount subquery. Status is exposed twice: TsStatusId is computed in SQL as '0'
 * unapproved, '1' terminated, '2' expired or '3' effective, and TsStatus is computed in memory
 * from the loaded ApproveFlag, CancelOper and ValidityDate. The SQL terminated code also needs
 * CancelDate to be non-null, while TsStatus checks CancelOper alone. Lines are
 * TransferRequestEntry rows reached through Details by SheetId.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;
using System.Collections.Generic;

namespace PelmeRa.Model
{
	/// <summary>
	/// 调货申请单主表  
	/// </summary>
	[Desc("调货申请单主表"),Table("TransferRequest")]
	[UserFilter("a.BranchId;a.DestBranchId:a.ApproveFlag='1'")]
	[JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.BranchId 
                   left join Branch d on d.Id = a.DestBranchId 
                   left join Operator f on f.Id = a.OperId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper
                   LEFT JOIN Operator X ON a.CancelOper=X.Id
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
	public class TransferRequest:Entity
	{
		#region Model
		/// <summary>
		/// 单据编号
		/// </summary>
		[PK,Desc("单据编码")]
		public string Id { get; set; }
		/// <summary>
		/// 单据类型
		/// </summary>
		[Desc("单据类型")]
		public string Type { get; set; }
		/// <summary>
		/// 单据类型
		/// </summary>
		[Desc("单据类型"),Derive("b.SheetName")]
		public string TypeName { get; set; }
		/// <summary>
		/// 要货机构
		/// </summary>
		[Desc("调入机构编码")]
		public string BranchId { get; set; }
		/// <summary>
		/// 要货机构
		/// </summary>
		[Desc("调入机构"),Derive("c.Name")]
		public string BranchName { get; set; }
		/// <summary>
		/// 供货机构
		/// </summary>
		[Desc("调出机构编码")]
		public string DestBranchId { get; set; }
		/// <summary>
		/// 供货机构
		/// </summary>
		[Desc("调出机构"),Derive("d.Name")]
		public string DestBranchName { get; set; }
		/// <summary>
		/// 金额
		/// </summary>
		[Desc("单据金额")]
		public double Amount { get; set; }
		/// <summary>
		/// 有效期
		/// </summary>
		[Desc("有效期")]
		public DateTime ValidityDate { get; set; }
		/// <summary>
		/// 制单人
		/// </summary>
		[Desc("制单人")]
		public string OperId { get; set; }
		/// <summary>
		/// 制单人
		/// </summary>
		[Desc("制单人"),Derive("f.Name")]
		public string OperName { get; set; }
		/// <summary>
		/// 制单日期
		/// </summary>
		[Desc("制单日期")]
		public DateTime OperDate { get; set; }
		/// <summary>
		/// 制单机构
		/// </summary>
		[Desc("制单机构")]
		public string OperBranchId { get; set; }
		/// <summary>
		/// 制单机构
		/// </summary>
		[Desc("制单机构"),Derive("g.Name")]
		public string OperBranchName { get; set; }
		/// <summary>
		/// 审核人
		/// </summary>
		[Desc("审核人")]
		public string ApproveOper { get; set; }
		/// <summary>
		/// 审核人
		/// </summary>
		[Desc("审核人"),Derive("h.Name")]
		public string ApproveOperName { get; set; }
		/// <summary>
		/// 审核日期
		/// </summary>
		[Desc("审核日期")]
		public DateTime ApproveDate { get; set; }
		/// <summary>
		/// 审核标志
		/// </summary>
		[Desc("审核状态"),CharBool]
		public bool ApproveFlag { get; set; }
		/// <summary>
		/// 生效标志
		/// </summary>
		[Desc("生效状态"),CharBool]
		public bool EffectFlag { get; set; }
		/// <summary>
		/// 生效标志
		/// </summary>
		[Desc("生效状态")]
		[Derive(@"(case a.ApproveFlag when '0' then '0' when '1' then 
                                 (case when isnull(a.CancelOper,'')!='' and a.CancelDate is not null then '1' 
                                else (case when a.ValidityDate is not null and a.ValidityDate < CONVERT(varchar(100), GETDATE(), 23) then '2' else '3' end) end) end)")]
		public string TsStatusId { get; set; }
        /// <summary>
        /// 生效标志
        /// </summary>
        [Calc,Desc("生效状态")]
        public string TsStatus {
            // Checks run in a fixed order and the first match wins: unapproved, then terminated,
            // then expired, then effective. The four labels correspond to TsStatusId codes '0',
            // '1', '2' and '3'.
            get {
				// This default is for an unapproved request; cancellation and validity are not
				// examined unless ApproveFlag is true.
				string retStr = "未生效";
				if (this.ApproveFlag) {
                    // Termination is tested before expiry, so an approved request that was
                    // cancelled and is also past its validity date reports 已终止, not 已过期. An empty
                    // CancelOper counts as not cancelled, matching the SQL isnull(a.CancelOper,'')
                    // test.
                    if (!string.IsNullOrEmpty(this.CancelOper)) {
						retStr = "已终止";
					}else if(BaseUtil.VarToDate(this.ValidityDate) < DateTime.Today){
						// The comparison is against DateTime.Today, midnight of the current day,
						// so a validity date falling on today is not before it and still reads as
						// effective; a date of yesterday gives 已过期.
						retStr = "已过期";
					}else{
						// Reached only when the request is approved, has no CancelOper and is not
						// before today.
						retStr = "已生效";
					}
				}
				return retStr;
            }
            // Assignments are discarded; the label is always recomputed from ApproveFlag,
            // CancelOper and ValidityDate.
            set { }
        }
        /// <summary>
		/// 备注
		/// </summary>
		[Desc("备注")]
		public string Memo { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核"), Derive(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        /// <summary>
        /// 单据摘要编码
        /// </summary>
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        /// <summary>
        /// 单据摘要
        /// </summary>
        [Desc("单据摘要"), Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }
        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper{ get; set; }
        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人"),Derive("X.Name")]
        public string CancelOperName { get; set; }
        /// <summary>
        /// 终止日期
        /// </summary>
        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        [Desc("终止原因")]
        public string CancelReason { get; set; }
        /// <summary>
        /// 是否门店创建
        /// </summary>
        [Desc("是否门店创建")]
        public string IsPosCreate { get; set; }
		#endregion Model
        #region children
        /// <summary>
        /// 调货申请单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<TransferRequestEntry> Details {
            // Both accessors use the literal key "Details", which matches the property name; keep
            // the two strings identical if the property is renamed.
            get {
                // Rows come back typed as TransferRequestEntry, whose SheetId is joined back to
                // this table's id, so each entry's SheetId equals this header's Id.
                return this.GetChildren<TransferRequestEntry>("Details");
            }
            // The setter hands the list over under the same key, so any entry added here needs its
            // SheetId to point at this header's Id.
            set {
                this.SetChildren("Details", value);
            }
        }

        #endregion children
	}
}
