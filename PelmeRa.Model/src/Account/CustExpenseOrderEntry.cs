/*
 * Maps one expense line of a customer expense sheet, joining Expense as b to fill ExpenseName. Its
 * receivable-or-payable flag is not read from a column; it is computed in memory from the sign of
 * ExpenseAmt, and the label follows from that flag.
 */
using LanteTec.Model;
using PelmeRa.Model;
using System.Data.SqlClient;

namespace PelmeRa.Model.Account
{
    /// <summary>
    /// 客户费用单子表实体类
    /// </summary>
    [Desc("客户费用单子表")]
    [Table("CustExpenseOrderEntry")]
    [Join("Expense", "b", "b.Id=a.ExpenseId")]
    public class CustExpenseOrderEntry : Entity
    {

        /// <summary>
        /// 流水号PK
        /// </summary>		
        private double _flowid;
        /// <summary>
        /// FlowId keys the line, and SheetId holds the Id of the CustExpenseOrder it belongs to.
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId
        {
            get { return _flowid; }
            set { _flowid = value; }
        }
        /// <summary>
        /// 单据编号
        /// </summary>		
        private string _sheetid;
        [Desc("单据编号")]
        public string SheetId
        {
            get { return _sheetid; }
            set { _sheetid = value; }
        }
        /// <summary>
        /// 序号
        /// </summary>		
        private int _sequence;
        [Desc("序号")]
        public int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }
        /// <summary>
        /// 费用
        /// </summary>		
        private string _expenseid;
        [Desc("费用")]
        public string ExpenseId
        {
            get { return _expenseid; }
            set { _expenseid = value; }
        }
        /// <summary>
        /// 费用名称
        /// </summary>		
        [Desc("费用名称")]
        [Derive("b.Name")]
        public string ExpenseName { get; set; }

        /// <summary>
        /// 费用金额
        /// </summary>		
        private double _expenseamt;
        [Desc("费用金额")]
        public double ExpenseAmt
        {
            get { return _expenseamt; }
            set { _expenseamt = value; }
        }
        /// <summary>
        /// 应收/应付
        /// </summary>		
        [Desc("应收/应付")]
        [Derive("''")]
        public string RPFlag
        {
            // The Derive expression yields only an empty string, and the getter ignores it. A
            // negative ExpenseAmt gives "1", while zero or positive gives "0", so -20 gives "1"
            // and 0 gives "0". The empty setter lets loads and assignments pass without effect.
            get
            {
                if (this.ExpenseAmt < 0) return "1";

                return "0";
            }
            set { }
        }
        /// <summary>
        /// 应收/应付
        /// </summary>		
        [Desc("应收/应付")]
        [Derive("''")]
        public string RPFlagName
        {
            // Built from RPFlag, so it also tracks ExpenseAmt: "0" gives 应收 and anything else
            // gives 应付. An amount of -20 therefore reads 应付.
            get
            {
                if (this.RPFlag == "0")
                {
                    return "应收";
                }
                else
                {
                    return "应付";
                }
            }
            set { }
        }
        /// <summary>
        /// 备注
        /// </summary>		
        private string _memo;
        [Desc("备注")]
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; }
        }
    }
}
