/*
 * Models a delivery receiving sheet over the DeliveryReceiving table, with its
 * DeliveryReceivingEntry lines as children linked by SheetId. It follows the same pattern as the
 * delivery header: stored ids, flags and amounts, plus names, totals and the approval step derived
 * through the joined aliases. Here VoucherId is a stored column, and IsPosCreate is a stored
 * string.
 */
namespace PelmeRa.Model
{
	using System;
	using System.Collections.Generic;

	using LanteTec.Model;

    // The filter text pairs a.DCBranchId with the condition a.ApproveFlag='1', while a.BranchId
    // stands alone. The t subquery sums only CRetailSubAmt per sheet, with nulls as 0, so there is
    // no quantity total here. Alias m resolves the approval branch from a.BranchId, the receiving
    // branch, or from its ParentId when that branch has Property '9'.
    [Desc("配送收货单")]
    [LanteTec.Model.Table("DeliveryReceiving")]
    [UserFilter("a.BranchId;a.DCBranchId:a.ApproveFlag='1'")]
    [LanteTec.Model.JoinTables(@" left join SysSheetTemplate b on b.SheetType = a.Type
                   left join Branch c on c.Id = a.BranchId 
                   left join Branch d on d.Id = a.DCBranchId 
                   left join Operator f on f.Id = a.OperId 
                   left join Branch g on g.Id = a.OperBranchId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join (SELECT SheetId,SUM(isnull(CRetailSubAmt,0)) as SumCRetailSubAmt FROM DeliveryReceivingEntry  GROUP BY SheetId) t on t.SheetId = a.Id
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
    public class DeliveryReceiving : LanteTec.Model.Entity
	{
        public DeliveryReceiving()
        { }


		#region persist property

        [PK]
        [Desc("单据编码")]
        public string Id
        { get; set; }

        [Desc("单据类型")]
        public string Type
        { get; set; }

        [Desc("单据类型"), Derive("b.SheetName")]
        public string TypeName
        { get; set; }

        [Desc("收货机构编码")]
        public string BranchId
        { get; set; }

        [Desc("收货机构"), Derive("c.Name")]
        public string BranchName
        { get; set; }

        [Desc("配送中心编码")]
        public string DCBranchId
        { get; set; }

        [Desc("配送中心"), Derive("d.Name")]
        public string DCBranchName
        { get; set; }

        // Stored here, unlike the calculated VoucherId on the delivery header.
        [Desc("原始单号")]
        public string VoucherId
        { get; set; }

        [Desc("单据金额")]
        public double Amount
        { get; set; }

        [Desc("单据行费")]
        public double IndustryAmt
        { get; set; }

        // Summed from the lines through alias t, so it can differ from Amount, which is stored on
        // the header.
        [Desc("零售金额"), Derive("t.SumCRetailSubAmt")]
        public double SumCRetailSubAmt
        { get; set; }

        [Desc("制单人")]
        public string OperId
        { get; set; }

        [Desc("制单人"), Derive("f.Name")]
        public string OperName
        { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate
        { get; set; }

        [Desc("制单机构")]
        public string OperBranchId
        { get; set; }

        [Desc("制单机构"), Derive("g.Name")]
        public string OperBranchName
        { get; set; }

        [Desc("审核人")]
        public string ApproveOper
        { get; set; }

        [Desc("审核人"), Derive("h.Name")]
        public string ApproveOperName
        { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate
        { get; set; }

        [Desc("审核状态"), CharBool]
        public bool ApproveFlag
        { get; set; }

        [Desc("备注")]
        public string Memo
        { get; set; }

        [Desc("多级审核")]
        public string StageId
        { get; set; }

        // Approved sheets get the fixed approved label. Unapproved ones get the matched step's
        // name, or null when no active step matched StageId.
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName
        { get; set; }

        [Desc("单据摘要编码")]
        public string DocumentSummaryId
        { get; set; }

        [Desc("单据摘要"),Derive("ds.Name")]
        public string DocumentSummaryName
        { get; set; }

        // Marked Calc with a plain setter; nothing in this class computes it.
        [Desc("13位、18位重量单价码"), Calc]
        public string TextItemNo
        { get; set; }

        [Desc("是否门店创建")]
        public string IsPosCreate
        { get; set; }
		#endregion persist property

		#region children navigate property
        
        // The getter and setter both use the key "Details". A child's SheetId must equal this
        // sheet's Id, which is also the column the t subquery groups on.
        [OneToMany("SheetId")] //设置一对多关系中的"一"方，构成主单子单关系
        public List<DeliveryReceivingEntry> Details
        {
            get { return GetChildren<DeliveryReceivingEntry>("Details"); }
            set { SetChildren("Details", value); }
        }

		#endregion children navigate property
	}

}
