/*
 * Maps an allied-shop advance receipt sheet and its payment lines onto the AlliedShopAdvReceipt
 * and AlliedShopAdvReceiptEntry tables through LanteTec.Model attributes. The header's JoinTables
 * text uses aliases b, d, e, f, z and m against main alias a, and supplies every Derive column:
 * the operator, shop, branch and approver names, the sheet template name and the current approval
 * stage. Lines reach the header only through Details, which matches each line's SheetId to the
 * header key. Each line carries its own pay way, amounts and memo.
 */
using System;
using System.Collections.Generic;

using LanteTec.Model;

namespace PelmeRa.Model
{
    // The m subquery flattens approval flows with their templates and branches. A row joins only
    // when its StatusFlag is '1', its SeqNum equals StageId, its SheetType equals Type, and its
    // BranchId equals the sheet's branch, or that branch's ParentId when the branch's Property is
    // '9'. Results are restricted through the BranchId user filter and list the newest OperDate
    // first.
    [Desc( "加盟商预收款单" )]
    [Table( "AlliedShopAdvReceipt" )]
    [UserFilter( "a.BranchId" )]
    [JoinTables(
    @" left join Operator b on b.Id = a.OperId 
                   left join Branch d on d.Id = a.AlliedShopId 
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
    public class AlliedShopAdvReceipt : Entity
    {
        // Id is the key that each Details line references through its SheetId.
        [Desc( "单据编号" )]
        [PK]
        public String Id { get; set; }

        [Desc( "单据类型" )]
        public String Type { get; set; }

        [Desc( "单据类型" )]
        [Derive( "z.SheetName" )]
        public String TypeName { get; set; }

        [Desc( "加盟商编码" )]
        public String AlliedShopId { get; set; }

        [Desc( "加盟商" )]
        [Derive( "d.Name" )]
        public String AlliedShopName { get; set; }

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

        // CharBool maps this bool to a character column; the StageName CASE tests a.ApproveFlag=1
        // against that stored value.
        [Desc( "审核状态" )]
        [CharBool]
        public Boolean ApproveFlag { get; set; }

        [Desc( "备注" )]
        public String Memo { get; set; }

        // StageId is matched against the m subquery's SeqNum, so it must hold a step number of the
        // sheet type's active approval flow for StageName to resolve.
        [Desc( "多级审核" )]
        public string StageId { get; set; }

        // Approved sheets show the fixed approved label whatever their StageId; otherwise the name
        // comes from m and is NULL when no active flow step matches.
        [Desc( "多级审核" )]
        [Derive( @"case when(a.ApproveFlag=1) then '已审核' else m.StageName end" )]
        public string StageName { get; set; }

        // Details has no setter: the list comes from GetChildren keyed by the property name, and
        // OneToMany("SheetId") ties each child to this header's Id through the child's SheetId.
        [OneToMany( "SheetId" )]
        public List<AlliedShopAdvReceiptEntry> Details
        {
            get { return GetChildren<AlliedShopAdvReceiptEntry>( "Details" ); }
        }
    }

    /// <summary>
    /// Each line is keyed by FlowId; the Dict:PayWay join gives PayWayName the label for the PayWay
    /// code, and leaves it NULL when no dictionary entry matches.
    /// </summary>
    [Desc( "加盟商预收款单子表" )]
    [Table( "AlliedShopAdvReceiptEntry" )]
    [JoinTables( " left join Dict:PayWay b on b.Id=a.PayWay" )]
    public class AlliedShopAdvReceiptEntry : Entity
    {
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

        [Desc( "抵扣金额" )]
        public Double PaidAmt { get; set; }

        [Desc( "备注" )]
        public String Memo { get; set; }
    }
}
