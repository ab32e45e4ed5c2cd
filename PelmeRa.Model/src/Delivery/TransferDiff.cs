/*
 * Maps a transfer discrepancy sheet header to the TransferDiff table and takes its display names
 * from joined tables. The JoinTables SQL links the sheet to its outgoing branch (c), the
 * TransferIn sheet named by VoucherId (fi) and that sheet's branch (d), and to the creator and
 * approver operators (f, h). The Derive expressions read those aliases. Line items are
 * TransferDiffEntry children, and rows are listed newest OperDate first.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Delivery
{
    // The m subquery matches the active ('1') approval stage whose SeqNum equals the sheet's
    // StageId and whose SheetType equals Type. Its branch is the ParentId of the sheet's branch
    // when that branch has Property '9', otherwise the branch itself, so a branch with Property
    // '9' and parent P is matched against stages set up for P.
    [Desc("调拨差异单")]
    [Table("TransferDiff")]
    [UserFilter("a.BranchId;fi.BranchId:a.ApproveFlag='1'")]
    [JoinTables(@" left join Branch c on a.BranchId=c.Id 
                   left join TransferIn fi on fi.Id=a.VoucherId
                   left join Branch d on d.Id= fi.BranchId
                   left join Operator f on f.Id = a.OperId 
                   left join Operator h on h.Id = a.ApproveOper 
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
    public class TransferDiff:Entity
    {
        [PK]
        [Desc("单据编码")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("调出机构")]
        public string BranchId { get; set; }

        [Desc("调出机构名称")]
        [Title]
        [Derive("c.Name")]
        public string BranchName { get; set; }

        // DCBranchId comes from the TransferIn row named by VoucherId, not from this table;
        // because that is a left join, it and DCBranchName are null when no TransferIn row
        // matches.
        [Desc("关联门店")]
        [Derive("fi.BranchId")]
        public string DCBranchId { get; set; }

        [Desc("关联门店名称")]
        [Derive("d.Name")]
        public string DCBranchName { get; set; }

        [Desc("来源单号")]
        public string VoucherId { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("f.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("h.Name")]
        public string ApproveOperName { get; set; }

        // ApproveDate is a non-nullable DateTime, so a sheet still holds default(DateTime) here
        // until a date is assigned.
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("金额")]
        public double SheetAmt { get; set; }

        // Details has only a getter, so callers get the TransferDiffEntry list from GetChildren
        // under the "Details" key rather than assigning a new list.
        [OneToMany("SheetId")]
        public List<TransferDiffEntry> Details
        {
            get { return GetChildren<TransferDiffEntry>("Details"); }
        }

        [Desc("打印次数")]
        public int PrintCount { get; set; }
    }
}
