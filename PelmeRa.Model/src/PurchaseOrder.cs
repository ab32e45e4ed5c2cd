/*
 * Maps a purchase order header and its entry lines. In the header's JoinTables clause, the order
 * is aliased a, and joins resolve operator, supplier, branch, dictionary and sheet-template names
 * for the Derive properties. A subquery aliased m finds the current multi-level approval stage.
 * Details loads PurchaseOrderEntry children through GetChildren. TsStatus folds the approval,
 * cancellation and validity-date fields into one display status in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 采购订单主表
    /// </summary>
    [Desc("采购订单主表")]
    [Table("PurchaseOrder")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.SalesMan 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Branch e on e.Id = a.BranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join Operator g on g.Id = a.CancelOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type
                   left join Dict:SaleWay x on x.Id = a.SaleWay
                   left join Dict:ReceiveStatus_Pm y on y.Id = a.ReceiveStatus 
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
    public class PurchaseOrder : Entity
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        // The sheet name comes from SysSheetTemplate (alias z), matched on the order's Type. The
        // same Type also selects the approval template in the m subquery.
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }
        [Desc("原始单据编号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("采购仓")]
        [Derive("e.Name")]
        public string BranchName { get; set; }
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        [Desc("供应商")]
        [Derive("d.Name")]
        public string SupplierName { get; set; }
        [Desc("业务员")]
        public string SalesMan { get; set; }
        [Desc("业务员")]
        [Derive("c.Name")]
        public string SalesManName { get; set; }
        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        public string SaleWay { get; set; }
        [Desc("经销方式")]
        [Derive("x.Name")]
        public string SaleWayName { get; set; }
        [Desc("收货期限")]
        public DateTime ValidityDate { get; set; }
        [Desc("订金金额")]
        public double DepositAmt { get; set; }
        [Desc("单据金额")]
        public double Amount { get; set; }
        [Desc("收货状态")]
        public string ReceiveStatus { get; set; }
        [Desc("收货状态")]
        [Derive("y.Name")]
        public string ReceiveStatusName { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }
        [Desc("终止人")]
        public string CancelOper { get; set; }
        [Desc("终止人")]
        [Derive("g.Name")]
        public string CancelOperName { get; set; }
        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }
        [Desc("终止原因")]
        public string CancelReason { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        // Matched against m.SeqNum. An approval row counts only when its template is active
        // (StatusFlag '1'), has this order's Type, and belongs to the order's branch. If that
        // branch's Property is '9', the template must belong to the branch's ParentId instead. For
        // example, an order in branch S whose Property is '9' and whose ParentId is P is looked up
        // in P's approval flow.
        [Desc("多级审核")]
        public string StageId { get; set; }
        // Once ApproveFlag is 1, the text is 已审核 (approved) whatever StageId holds. Otherwise it
        // is the stage name from m, which has no value when no approval row matched the left join.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }

        // Children are fetched from the base Entity under the key "Details", the same as the
        // property name. This list has no setter.
        [OneToMany("SheetId")]
        public List<PurchaseOrderEntry> Details
        {
            get
            {
                return GetChildren<PurchaseOrderEntry>("Details");
            }
        }

        [Calc]
        [Desc("生效状态")]
        public string TsStatus
        {
            get
            {
                // Starts as 未生效 (not effective). That value is kept whenever the order is
                // unapproved, even if it has a CancelOper or a past ValidityDate.
                string ret = "未生效";
                if (BaseUtil.VarToBool(ApproveFlag))
                {
                    // Any non-empty CancelOper marks an approved order 已终止 (terminated) before the
                    // validity date is examined. A cancelled order therefore never shows as
                    // expired.
                    if (!string.IsNullOrEmpty(CancelOper))
                    {
                        ret = "已终止";
                    }
                    else
                    {
                        // Only a date strictly before today gives 已过期 (expired). A ValidityDate
                        // falling on today, at any time of day, is not less than DateTime.Today
                        // and so gives 已生效 (effective); yesterday's date gives expired.
                        if (BaseUtil.VarToDate(ValidityDate) < DateTime.Today)
                            ret = "已过期";
                        else
                            ret = "已生效";
                    }
                }
                return ret;
            }
            // Assignments are discarded, so the value always follows the current ApproveFlag,
            // CancelOper and ValidityDate.
            set { }
        }

        /// <summary>
        /// 预付账款
        /// </summary>
        [Desc("预付账款")]
        public double PrepaidAmt { get; set; }


        /// <summary>
        /// 采购仓电话地址
        /// </summary>
        [Desc("采购仓电话/地址")]
        [Calc]
        public string PurchaseBranchAddr { get; set; }

        /// <summary>
        /// 供应商电话地址
        /// </summary>
        [Desc("供应商电话/地址")]
        [Calc]
        public string SupplierAddr { get; set; }

    }
}
