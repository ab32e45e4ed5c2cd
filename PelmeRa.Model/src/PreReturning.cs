/*
 * Describes a purchase pre-return sheet header and works out its effective status in code. Stored
 * columns map to the PreReturning table, and name columns come from Derive SQL over the JoinTables
 * aliases, with alias a as the header row. BranchId is the return warehouse, and it, not
 * OperBranchId, drives the branch name lookup, the UserFilter column and the branch used to choose
 * the approval step. TsStatus combines ApproveFlag, CancelOper and ValidDate into one label.
 * Details reaches the PreReturningEntry lines through SheetId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    // Beyond InquiryForm's lookups this adds g for the operator who terminated the sheet, y for
    // the return reason and ds for the document summary. It also adds yy, a DictTable subquery
    // limited to DictType 'ReturnState' that renames OptionId and OptionName to Id and Name, so
    // a.ReturnState can be joined and shown as ReturnStatus. TypeName is read from
    // SysSheetTemplate by SheetType instead of a dictionary. In m the branch comes from
    // a.BranchId, switching to its ParentId when that branch's Property is '9'.
    [Table("PreReturning")]
    [Desc("采购预退单主表")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.SalesMan 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Branch e on e.Id = a.BranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join Operator g on g.Id = a.CancelOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type
                   left join Dict:PurchaseReturn y on y.Id = a.ReasonId
                   left join Dict:SaleWay x on x.Id = a.SaleWay 
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join (select OptionId as Id, OptionName as Name from DictTable where DictType = 'ReturnState') yy on yy.Id = a.ReturnState  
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
    public class PreReturning : Entity
    {
        #region Model
        /// <summary>
        /// 单据编码
        /// </summary>
        [PK]
        [Desc("单据编码")]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Derive("z.SheetName")]
        [Desc("单据类型")]
        public string TypeName { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 退货仓
        /// </summary>
        [Derive("e.Name")]
        [Desc("退货仓")]
        public string BranchName { get; set; }
        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        [Derive("d.Name")]
        [Desc("供应商")]
        public string SupplierName { get; set; }
        /// <summary>
        /// 退货原因
        /// </summary>
        [Desc("退货原因")]
        public string ReasonId { get; set; }
        /// <summary>
        /// 退货原因
        /// </summary>
        [Derive("y.Name")]
        [Desc("退货原因")]
        public string ReasonName { get; set; }


        /// <summary>
        /// 单据金额
        /// </summary>
        [Desc("单据金额")]
        public double Amount { get; set; }
        /// <summary>
        /// 经销方式
        /// </summary>
        [Desc("经销方式")]
        public string SaleWay { get; set; }
        /// <summary>
        /// 经销方式
        /// </summary>
        [Derive("x.Name")]
        [Desc("经销方式")]
        public string SaleWayName { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        [Desc("税额")]
        public double TaxAmt { get; set; }
        /// <summary>
        /// 有效期
        /// </summary>
        [Desc("有效期")]
        public DateTime ValidDate { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        public string SalesMan { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [Desc("业务员")]
        [Derive("c.Name")]
        public string SalesManName { get; set; }
        /// <summary>
        /// 退货状态
        /// </summary>
        [Desc("退货状态")]
        public string ReturnState { get; set; }
        /// <summary>
        /// 退货状态
        /// </summary>
        [Desc("退货状态")]
        [Derive("yy.Name")]
        public string ReturnStatus { get; set; }
        /// <summary>
        /// 创建人编码
        /// </summary>
        [Desc("创建人编码")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Derive("b.Name")]
        [Desc("制单人")]
        public string OperName { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        [Desc("创建日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        /// <summary>
        /// 审核人编码
        /// </summary>
        [Desc("审核人编码")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Derive("f.Name")]
        [Desc("审核人")]
        public string ApproveOperName { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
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
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        [Desc("多级审核")]
        public string StageName { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }
        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper { get; set; }
        /// <summary>
        /// 终止人
        /// </summary>
        [Derive("g.Name")]
        [Desc("终止人")]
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
        /// 单据摘要编码
        /// </summary>
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        /// <summary>
        /// 单据摘要
        /// </summary>
        [Derive("ds.Name")]
        [Desc("单据摘要")]
        public string DocumentSummaryName { get; set; }
        #endregion

        // PreReturningEntry's own join d.id = a.SheetId shows that SheetId on a line holds this
        // header's Id.
        [OneToMany("SheetId")]
        public List<PreReturningEntry> Details
        {
            // The GetChildren key matches the property name, and with no setter the list property
            // cannot be reassigned.
            get { return GetChildren<PreReturningEntry>("Details"); }
        }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [Calc]
        public string TsStatus
        {
            // Built only from fields already on the object, so no join or query is involved in
            // producing the label.
            get
            {
                // Starts as '未生效'. Only an approved sheet can move off this value, so an
                // unapproved sheet keeps it even when CancelOper is filled or ValidDate has
                // passed.
                string s = "未生效";
                // ApproveFlag is run through BaseUtil.VarToBool, and a true result is the only
                // route into the termination and expiry checks.
                if(BaseUtil.VarToBool(this.ApproveFlag))
                {
                    // Termination is checked before expiry, so an approved sheet with a CancelOper
                    // reads '已终止' whatever its ValidDate.
                    if(!string.IsNullOrEmpty(this.CancelOper))
                    {
                        // Only a non-empty CancelOper marks termination; CancelDate and
                        // CancelReason are not consulted.
                        s = "已终止";
                    }
                    else
                    {
                        // DateTime.Today is midnight at the start of the current day and the test
                        // is strict. A converted ValidDate of yesterday therefore gives '已过期',
                        // while one of today, at any hour, or later gives '已生效'.
                        if (BaseUtil.VarToDate(this.ValidDate) < DateTime.Today)
                            s = "已过期";
                        else
                            s = "已生效";
                    }
                }

                // Exactly one of four literal labels is returned, so the result is never null.
                return s;
            }
            // Assignments are discarded, so reading TsStatus after setting it still yields the
            // label computed from ApproveFlag, CancelOper and ValidDate.
            set { }
        }
    }
}
