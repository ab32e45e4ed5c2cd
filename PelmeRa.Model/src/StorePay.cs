/*
 * Models a cash deposit sheet from table StorePay, with its entry lines as Details. Operator,
 * handler, approver, branch and making-branch names come from Operator and Branch joined as
 * aliases b to f. Multi-stage approval is resolved through alias m on the sheet's type, its
 * StageId and an effective branch. StageName shows that stage unless the sheet is approved. Rows
 * are listed newest OperDate first, and UserFilter targets a.BranchId.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LanteTec.Model;


namespace PelmeRa.Model
{
	/// <summary>
    /// 现金缴款单
    /// </summary>
    [Desc("现金缴款单"),Table("StorePay")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Branch c on c.Id = a.BranchId
                   left join Branch d on d.Id = a.OperBranchId
                   left join Operator e on e.Id = a.HandlerId 
                   left join Operator f on f.Id = a.ApproveOper 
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
    public class StorePay : Entity
    {
        [PK,Desc("单据编码")]
        public  string Id{get;set;}
	 	
	 	[Desc("单据类型")]
		public string Type{get;set;}
	 	
	 	[Desc("机构编码")]
		public string BranchId { get; set; }
		[Desc("机构"), Derive("c.Name")]
		public string BranchName { get; set; }

        [Desc("单据金额")]
		public double Amount { get; set; }

        [Desc("经手人")]
        public string HandlerId { get; set; }
        [Derive("e.Name")]
        public string HandlerName { get; set; }
	 	
        [Desc("缴款银行")]
        public string PaymentBank { get; set; }

        [Desc("缴款账号")]
        public string PaymentAccountNo { get; set; }

        [Desc("缴款凭证号")]
        public string PaymentReceipt { get; set; }

        [Desc("存款日期")]
        public DateTime PaymentDate { get; set; }

	 	[Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("制单机构")]
        [Derive("d.Name")]
        public string OperBranchName { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        // CharBool maps this flag; the derived StageName below tests it as ApproveFlag=1.
        [Desc("审核状态"), CharBool()]
        public bool ApproveFlag { get; set; }

        [Desc("多级审核状态")]
        public string StageId { get; set; }
        // ApproveFlag = 1 shows '已审核'; otherwise the name of the stage whose SeqNum equals
        // StageId, or NULL when no active template row matches.
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
		
		// Entry lines are those whose StorePayEntry.SheetId equals this sheet's Id, read through
		// GetChildren under the name "Details".
		[OneToMany("SheetId")]
        public List<StorePayEntry> Details { get { return GetChildren<StorePayEntry>("Details"); } }
    }
}
