/*
 * Describes one line of an other income/expense sheet: a sequenced expense amount tied to a sheet
 * id. The expense name is read through a left join on the non-business item dictionary, and a
 * receivable/payable flag is worked out from the sign of the amount.
 */
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Model.Account
{
    [Desc("其它收支单子表")]
    [Table("OtherExpenseEntry")]
    [JoinTables(" left join Dict:NonBusinessItem b on b.Id=a.ExpenseId")]
    public class OtherExpenseEntry : Entity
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
        /// Negative amounts give "0", while zero and positive amounts give "1": -5 yields "0", and
        /// 0 and 12 both yield "1". The empty setter drops any assigned value, so the flag always
        /// follows ExpenseAmt.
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
