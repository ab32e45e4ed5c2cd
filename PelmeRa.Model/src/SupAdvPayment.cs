/*
 * Maps the header of a supplier advance-payment sheet onto the SupAdvPayment table, aliased a,
 * with its payment lines in Details. The Derive expressions read the aliases declared in
 * JoinTables (b and f operators, d supplier, e branch, z sheet template, m approval stage), so an
 * alias and its expressions must change together. StageName shows the approved literal once
 * ApproveFlag is 1, else the stage name from m, matched on StageId, the sheet Type and a branch
 * id. For a branch whose Property is '9' its ParentId is used, so branch B2 with ParentId B1 looks
 * up templates under B1. SupSettleEntry's union reads this table's Id, SheetAmt and OperDate.
 */
using LanteTec.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商预付款单
    /// </summary>
    [Desc("供应商预付款单"), Table("SupAdvPayment"),
    UserFilter("a.BranchId"),
    JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Supplier d on d.Id = a.SupplierId 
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
                                                                                                                            )"),
    OrderBy(" a.OperDate desc ")]
    public class SupAdvPayment : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"), PK]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型"),Derive("z.SheetName")]
        public string TypeName { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        [Desc("供应商"),Derive("d.Name")]
        public string SupplierName { get; set; }

        /// <summary>
        /// 收付标志
        /// </summary>
        [Desc("收付标志")]
        public int RPFlag { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称"), Derive("e.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double SheetAmt { get; set; }
        /// <summary>
        /// 业务单号
        /// </summary>
        [Desc("业务单号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// 付款日期
        /// </summary>
        [Desc("付款日期")]
        public DateTime PayDate { get; set; }
        
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人"), Derive("b.Name")]
        public string OperName { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人"), Derive("f.Name")]
        public string ApproveOperName { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态"), CharBool]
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
        /// 供应商预付款单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<SupAdvPaymentEntry> Details
        {
            // Returns the lines through GetChildren with the key "Details", which matches this
            // property's name, so keep the two in step when renaming. OneToMany names SheetId as
            // the linking column, and SupAdvPaymentEntry exposes it as a.SheetId. There is no
            // setter. Each line carries a PayWay code, resolved to a name through the PayWay
            // dictionary join, and a PayAmt. Nothing in these classes ties the sum of PayAmt to
            // the header's SheetAmt, so that total is not enforced here.
            get { return GetChildren<SupAdvPaymentEntry>("Details"); }
        }
    }
}
