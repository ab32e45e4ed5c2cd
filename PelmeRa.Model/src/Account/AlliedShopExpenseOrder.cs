/*
 * Models an expense sheet for allied shops together with its expense lines. The header's query
 * left-joins operators, branches, the sheet template and the RPFlag dictionary to fill its name
 * fields. It also joins a multi-level approval subquery that supplies the current stage name.
 * Details loads the lines whose SheetId matches the header. Each line works out its
 * receivable/payable flag from the sign of its own amount, not from stored data.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;


namespace PelmeRa.Model.Account
{
    [DescAttribute("加盟商费用单主表")]
    [Table("AlliedShopExpenseOrder")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Branch d on d.Id = a.AlliedShopId 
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
    [OrderBy(@" a.OperDate desc ")]
    public class AlliedShopExpenseOrder : Entity
    {
        [PK]
        [DescAttribute("单据编号")]
        public string Id { get; set; }

        [DescAttribute("单据类型")]
        public string Type { get; set; }

        [DescAttribute("单据类型")]
        [Derive("z.SheetName")]         
        public string TypeName { get; set; }

        [DescAttribute("加盟商编码")]
        public string AlliedShopId { get; set; }

        [DescAttribute("加盟商")]
        [Derive("d.Name")]
        public string AlliedShopName { get; set; }

        // Stored as an int and turned into RPFlagName through the dictionary join g; it is a
        // different type from the string RPFlag that each line computes.
        [DescAttribute("收付标志")]
        public int RPFlag { get; set; }

        [DescAttribute("收付标志")]
        [Derive("g.Name")]
        public string RPFlagName { get; set; }

        [DescAttribute("机构编码")]
        public string BranchId { get; set; }

        [DescAttribute("机构名称")]
        [Derive("e.Name")]
        public string BranchName { get; set; }

        [DescAttribute("单据金额")]
        public double SheetAmt { get; set; }

        [DescAttribute("付款日期")]
        public DateTime PayDate { get; set; }

        [DescAttribute("业务单号")]
        public string VoucherId { get; set; }

        [DescAttribute("制单人")]
        public string OperId { get; set; }

        [DescAttribute("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [DescAttribute("制单机构")]
        public string OperBranchId { get; set; }

        [DescAttribute("制单日期")]
        public DateTime OperDate { get; set; }

        [DescAttribute("审核人")]
        public string ApproveOper { get; set; }

        [DescAttribute("审核人")]
        [Derive("f.Name")]
        public string ApproveOperName { get; set; }

        [DescAttribute("审核日期")]
        public DateTime  ApproveDate { get; set; }

        [DescAttribute("审核状态")]
        [CharBool()]
        public bool ApproveFlag { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }

        [DescAttribute("多级审核")]
        public string StageId { get; set; }

        // Approved sheets show the fixed label '已审核' (approved) whatever their StageId; all others
        // show the step name from m.
        [DescAttribute("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        // OneToMany names SheetId, the line column that holds this header's Id; the string passed
        // to GetChildren matches this property's name.
        [OneToMany("SheetId")]
        public List<AlliedShopExpenseOrderEntry> Details
        {
            get
            {
                return base.GetChildren<AlliedShopExpenseOrderEntry>("Details");
            }
        }

    }

    [DescAttribute("加盟商费用单子表")]
    [Table("AlliedShopExpenseOrderEntry")]
    [Join("Expense", "b", "b.Id=a.ExpenseId")]
    public class AlliedShopExpenseOrderEntry : Entity
    {
        [PK]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        [DescAttribute("单据编号")]
        public string SheetId { get; set; }

        [DescAttribute("序号")]
        public int Sequence { get; set; }

        [DescAttribute("费用")]
        public string ExpenseId { get; set; }

        [DescAttribute("费用名称")]
        [Derive("b.Name")]
        public string ExpenseName { get; set; }

        [DescAttribute("费用金额")]
        public double ExpenseAmt { get; set; }

        /// <summary>
        /// Computed rather than loaded: the query supplies an empty literal and the setter discards
        /// whatever is assigned. The getter returns "1" for a negative ExpenseAmt and "0"
        /// otherwise; for example, -50 gives "1", while 0 and 120 both give "0".
        /// </summary>
        [DescAttribute("应收/应付")]
        [Derive("''")]
        public string RPFlag
        {
            get
            {
                if (ExpenseAmt < 0)
                    return "1";
                return "0";
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Works like RPFlag and reads it: "0" maps to '应收' (receivable) and anything else to '应付'
        /// (payable), so an ExpenseAmt of -50 yields '应付'.
        /// </summary>
        [DescAttribute("应收/应付")]
        [Derive("''")]
        public string RPFlagName
        {
            get
            {
                if (this.RPFlag == "0")
                    return "应收";
                else
                    return "应付";
            }
            set
            {

            }
        }

        [DescAttribute("备注")]
        public string Memo { get; set; }
    }
}
