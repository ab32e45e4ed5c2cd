/*
 * Maps the header of a supplier statement, which stores SupplierAmt, VoucherAmt and BalanceAmt
 * side by side, onto the SupStatement table, aliased a, with item lines in Details. The Derive
 * expressions read the JoinTables aliases b, d, e, f, z and m, so an alias and its expressions
 * change together. The approval-stage join matches on a.SheetType, because this table names its
 * type column SheetType rather than Type. As in the other sheets, a branch whose Property is '9'
 * is matched under its ParentId. Other classes read this table: SupSheetStatus joins it on
 * VoucherId, and SupSettleEntry's union reads VoucherAmt as SheetAmt.
 */
using LanteTec.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Model
{
    /// <summary>
    /// 供应商对账单
    /// </summary>
    [Desc("供应商对账单"), Table("SupStatement"),
    UserFilter("a.BranchId"),
    JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Branch e on e.Id = a.BranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join SysSheetTemplate z on z.SheetType = a.SheetType 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.SheetType and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )"),
    OrderBy(" a.OperDate desc ")]
    public class SupStatement : Entity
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
        public string SheetType { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型"), Derive("z.SheetName")]
        public string TypeName { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        [Desc("供应商"), Derive("d.Name")]
        public string SupplierName { get; set; }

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
        /// 业务单号
        /// </summary>
        [Desc("业务单号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// 供应商对账金额
        /// </summary>
        [Desc("供应商对账金额")]
        public double SupplierAmt { get; set; }
        /// <summary>
        /// 原单金额
        /// </summary>
        [Desc("原单金额")]
        public double VoucherAmt { get; set; }
        /// <summary>
        /// 差异金额
        /// </summary>
        [Desc("差异金额")]
        public double BalanceAmt { get; set; }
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
        /// 供应商对账单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<SupStatementEntry> Details
        {
            // Lines come from SupStatementEntry through GetChildren with the key "Details",
            // matching the property name, and OneToMany names SheetId as the link column. Each
            // line keeps four quantity, price and amount triples (supplier, system, balance,
            // actual) as plain columns. The classes enforce no relation between them, such as
            // balance equalling supplier minus system. Barcode, name, size and unit come from Item
            // b and from Unit c through the item's UnitId, so changing an item's unit changes what
            // older lines show.
            get { return GetChildren<SupStatementEntry>("Details"); }
        }
    }
}
