/*
 * Maps a customer advance receipt sheet and its payment lines to the CustAdvReceipt and
 * CustAdvReceiptEntry tables. It mirrors the allied-shop advance receipt, with Customer in place
 * of the shop branch for alias d. It adds a combined phone-and-address column and two Calc members
 * that have no column expression. Lines attach through Details by SheetId and carry pay way,
 * amount and memo, but no deducted amount.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    // Stage names come from m. Only an active flow (StatusFlag '1') matches, and only where its
    // SeqNum is StageId, its SheetType is Type, and its branch is a.BranchId, or that branch's
    // ParentId when the branch's Property is '9'. Records are restricted through the BranchId user
    // filter and list the newest OperDate first.
    [Desc( "客户预收款单" )]
    [Table( "CustAdvReceipt" )]
    [UserFilter( "a.BranchId" )]
    [JoinTables(
    @" left join Operator b on b.Id = a.OperId 
                   left join Customer d on d.Id = a.CustomerId 
                   left join Branch e on e.Id = a.BranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )" )]
    [OrderBy( " a.OperDate desc " )]
    public class CustAdvReceipt : Entity
    {
        // Id is the key each CustAdvReceiptEntry points to through its SheetId.
        [Desc( "单据编号" )]
        [PK]
        public String Id { get; set; }

        [Desc( "单据类型" )]
        public String Type { get; set; }

        [Desc( "单据类型" )]
        [Derive( "z.SheetName" )]
        public String TypeName { get; set; }

        [Desc( "客户编码" )]
        public String CustomerId { get; set; }

        [Desc( "客户" )]
        [Derive( "d.Name" )]
        public String CustomerName { get; set; }

        [Desc( "收付标志" )]
        public Int32 RPFlag { get; set; }

        [Desc( "机构编码" )]
        public String BranchId { get; set; }

        [Desc( "机构名称" )]
        [Derive( "e.Name" )]
        public String BranchName { get; set; }

        [Desc( "单据金额" )]
        public Double SheetAmt { get; set; }

        [Desc( "业务单号" )]
        public String VoucherId { get; set; }

        [Desc( "收款日期" )]
        public DateTime PayDate { get; set; }

        [Desc( "制单人" )]
        public String OperId { get; set; }

        [Desc( "制单人" )]
        [Derive( "b.Name" )]
        public String OperName { get; set; }

        [Desc( "制单机构" )]
        public String OperBranchId { get; set; }

        [Desc( "制单日期" )]
        public DateTime OperDate { get; set; }

        [Desc( "审核人" )]
        public String ApproveOper { get; set; }

        [Desc( "审核人" )]
        [Derive( "f.Name" )]
        public String ApproveOperName { get; set; }

        [Desc( "审核日期" )]
        public DateTime ApproveDate { get; set; }

        [Desc( "审核状态" )]
        [CharBool]
        public Boolean ApproveFlag { get; set; }

        [Desc( "备注" )]
        public String Memo { get; set; }

        // StageId must equal a SeqNum in the sheet type's active approval flow, or StageName stays
        // NULL for unapproved sheets.
        [Desc( "多级审核" )]
        public string StageId { get; set; }

        // Once ApproveFlag is set, the fixed approved label replaces whatever stage m would give.
        [Desc( "多级审核" )]
        [Derive( @"case when(a.ApproveFlag=1) then '已审核' else m.StageName end" )]
        public string StageName { get; set; }

        // isnull turns a missing Mobile or Addr into an empty string so the concatenation never
        // becomes NULL. A NULL Mobile with Addr 'X' gives 'X', and both NULL give ''. The two
        // parts are joined with no separator.
        [Derive( "isnull(d.Mobile,'')+isnull(d.Addr,'')" )]
        [Desc("电话地址")]
        public string CustomerTelAddr { get; set; }

        // Read-only list from GetChildren under the name "Details"; OneToMany("SheetId") links
        // each child to this header's Id.
        [OneToMany( "SheetId" )]
        public List<CustAdvReceiptEntry> Details
        {
            get { return GetChildren<CustAdvReceiptEntry>( "Details" ); }
        }

        // MustPay and EvtatixPayAmt are Calc members with plain setters. Nothing in this type
        // assigns them, so they keep their defaults, false and 0, until other code sets them.
        [Calc]
        [Desc( "是否需要支付" )]
        public bool MustPay { get; set; }

        [Calc]
        [Desc( "享钱支付金额" )]
        public double EvtatixPayAmt { get; set; }

    }

    /// <summary>
    /// Each payment line resolves PayWayName from the PayWay code through the Dict:PayWay join; the
    /// name is NULL when no entry matches.
    /// </summary>
    [Desc( "客户预收款单子表" )]
    [Table( "CustAdvReceiptEntry" )]
    [JoinTables( " left join Dict:PayWay b on b.Id=a.PayWay" )]
    public class CustAdvReceiptEntry : Entity
    {
        /// <summary>
        /// FlowId is the line key; lines are grouped under a sheet only by SheetId.
        /// </summary>
        [Desc( "流水号" )]
        [PK]
        public Double FlowId { get; set; }

        [Desc( "单据编号" )]
        [Derive( "a.SheetId" )]
        public String SheetId { get; set; }

        [Desc( "序号" )]
        public Int32 Sequence { get; set; }

        [Desc( "付款方式" )]
        public String PayWay { get; set; }

        [Desc( "付款方式" )]
        [Derive( "b.Name" )]
        public String PayWayName { get; set; }

        [Desc( "付款金额" )]
        public Double PayAmt { get; set; }

        [Desc( "备注" )]
        public String Memo { get; set; }

        }
}
