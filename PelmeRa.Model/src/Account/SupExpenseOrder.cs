/*
 * Maps a supplier expense sheet as a header row plus expense lines. The header fills names for
 * operator, supplier, branch, approver, sheet type and receive/pay flag through left joins. It
 * also joins the multi-level approval setup to name the stage the sheet is at. Details loads the
 * lines whose SheetId equals the header's Id. Each line flags itself as receivable or payable from
 * the sign of its amount, separately from the header's stored RPFlag.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    // Subquery m pairs each approval step with its template and the branches bound to it. A row
    // matches only when the template's StatusFlag is '1', the step number equals StageId, the
    // sheet type equals Type, and the branch equals the sheet's branch or, if that branch has
    // Property '9', its ParentId. For example, a sheet from branch S with Property '9' and
    // ParentId P uses P's approval template.
    [Desc("供应商费用单主表")]
    [Table("SupExpenseOrder")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Supplier d on d.Id = a.SupplierId 
                   left join Branch e on e.Id = a.BranchId 
                   left join Operator f on f.Id = a.ApproveOper 
                   left join SysSheetTemplate z on z.SheetType = a.Type 
                   left join Dict:RPFlag g on g.Id=a.RPFlag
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
    public class SupExpenseOrder : Entity
    {
        [Desc("单据编号")]
        [PK]
        public string Id { get; set; }
        [Desc("单据类型")]
        public string Type { get; set; }
        [Desc("单据类型")]
        [Derive("z.SheetName")]
        public string TypeName { get; set; }
        [Desc("供应商编码")]
        public string SupplierId { get; set; }
        [Desc("供应商")]
        [Derive("d.Name")]
        public string SupplierName { get; set; }
        // Stored as an int and named through the RPFlag dictionary, unlike the line-level RPFlag,
        // which is computed text.
        [Desc("收付标志")]
        public int RPFlag { get; set; }
        [Desc("收付标志")]
        [Derive("g.Name")]
        public string RPFlagName { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("e.Name")]
        public string BranchName { get; set; }
        [Desc("单据金额")]
        public double SheetAmt { get; set; }
        [Desc("付款日期")]
        public DateTime PayDate { get; set; }
        [Desc("业务单号")]
        public string VoucherId { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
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
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("多级审核")]
        public string StageId { get; set; }
        // Shows '已审核' when the ApproveFlag column equals 1; otherwise it shows the matching step
        // name from m, which is null when no active step matches.
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        // Has no setter; lines are read through GetChildren under the key "Details".
        [OneToMany("SheetId")]
        public List<SupExpenseOrderEntry> Details { get { return GetChildren<SupExpenseOrderEntry>("Details"); } }
    }

    /// <summary>
    /// Uses a single Join attribute rather than JoinTables to read the expense name from Expense.
    /// </summary>
    [Desc("供应商费用单子表")]
    [Table("SupExpenseOrderEntry")]    
    [Join("Expense", "b", "b.Id=a.ExpenseId")]
    public class SupExpenseOrderEntry : Entity
    {
        [Desc("流水号")]
        [PK]
        public double FlowId { get; set; }
        [Desc("单据编号")]
        public string SheetId { get; set; }
        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("费用")]
        public string ExpenseId { get; set; }
        [Desc("费用名称")]
        [Derive("b.Name")]
        public string ExpenseName { get; set; }
        [Desc("费用金额")]
        public double ExpenseAmt { get; set; }
        /// <summary>
        /// Negative amounts give "0", while zero and positive amounts give "1". RPFlagName turns
        /// "0" into 应收 and anything else into 应付, and both setters discard assigned values.
        /// </summary>
        [Derive("''")]
        [Desc("应收/应付")]
        public string RPFlag
        {
            get
            {
                if(ExpenseAmt < 0)
                    return "0";
                else if (ExpenseAmt == 0)
                    return "1";
                else
                    return "1";
            }
            set { }
        }
        [Derive("''")]
        [Desc("应收/应付")]
        public string RPFlagName
        {
            get
            {
                if (this.RPFlag == "0")
                    return "应收";
                else
                    return "应付";
            }
            set { }
        }
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
