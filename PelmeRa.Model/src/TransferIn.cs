/*
 * Maps a transfer-in header row of table TransferIn. Type, branch, operator and document-summary
 * names come through the aliased left joins that the Derive expressions refer to. Subquery t sums
 * each sheet's lines as RetailPrice times ActualQty when the line's barcode has no ItemBarcodeUnit
 * match, and as RetailPrice times TransferInQty otherwise, the same choice
 * TransferInEntry.RetailSubAmt makes per line. Subquery m finds the current approval stage name by
 * SeqNum = StageId and sheet type, using the branch's ParentId when its Property is '9'. Lines
 * hang off Details, linked by SheetId.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;
using System.Collections.Generic;

namespace PelmeRa.Model
{
	/// <summary>
	/// 调拨入库单主表  
	/// </summary>
	[Desc("调拨入库单主表"),Table("TransferIn")]
	[UserFilter("a.BranchId;a.DestBranchId:a.ApproveFlag='1'")]
	[JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.BranchId 
                   left join Branch d on d.Id = a.DestBranchId 
                   left join Operator f on f.Id = a.OperId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                    left join (SELECT a.SheetId, SUM(isnull(a.RetailPrice*(case when isnull(b.Barcode,'') = '' then a.ActualQty else a.TransferInQty end),0)) as SumCRetailSubAmt  FROM dbo.TransferInEntry a  
                    LEFT join dbo.TransferIn d on d.id= a.SheetId
                    left join  ItemBarcodeUnit b on  b.itemid =a.itemId and a.Barcode = b.Barcode
                    GROUP BY SheetId) t on t.SheetId = a.Id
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
	public class TransferIn:Entity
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
		/// 出入库标志
		/// </summary>
		[Desc("出入库标志")]
		public int IOFlag { get; set; }
		/// <summary>
		/// 机构编码
		/// </summary>
		[Desc("调入机构编码")]
		public string BranchId { get; set; }
		/// <summary>
		/// 机构编码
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
		/// 料单编码
		/// </summary>
		[Desc("调拨出库单")]
		public string VoucherId { get; set; }
		/// <summary>
		/// 金额
		/// </summary>
		[Desc("单据金额")]
		public double Amount { get; set; }
		/// <summary>
		/// 金额
		/// </summary>
		[Desc("单据行费")]
		public double IndustryAmt { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额"), Derive("t.SumCRetailSubAmt")]
        public double RetailSubAmt { get; set; }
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
        /// 是否门店创建
        /// </summary>
        [Desc("是否门店创建")]
        public string IsPosCreate { get; set; }
		#endregion Model
        #region children
        /// <summary>
        /// 调拨入库单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<TransferInEntry> Details {
            // Both accessors use the literal key "Details", which matches the property name; keep
            // the two strings identical if the property is renamed.
            get {
                // Rows come back typed as TransferInEntry, whose SheetId is the link named in the
                // OneToMany attribute and is joined back to this table's id, so each entry's
                // SheetId equals this header's Id.
                return this.GetChildren<TransferInEntry>("Details");
            }
            // The setter hands the list over under the same key, so any entry added here needs its
            // SheetId to point at this header's Id to fit the SheetId link declared above.
            set {
                this.SetChildren("Details", value);
            }
        }

        #endregion children
	}
}
