/*
 * Maps one line of an allied-supplier settlement sheet, tied to its header by SheetId. Each line
 * carries sales, POS and wholesale figures, the deduction amount and payable, paid and paid-now
 * amounts for one account date and branch. The receipt/payment flag name and the branch name are
 * read through the Dict:RPFlag and Branch joins.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 联营供应商结算单子表
    /// </summary>
    [Desc("联营供应商结算单子表")]
    [Table("AlliedSupSettleEntry")]
    [JoinTables(@"  left join Dict:RPFlag b on b.Id=a.RPFlag
                    left join Branch c on c.id=a.BranchId")]
    public class AlliedSupSettleEntry : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("账款日期")]
        public DateTime AccountDate { get; set; }
        /// <summary>
        /// Stored as an int and matched to the RPFlag dictionary's Id to produce RPFlagName.
        /// </summary>
        [Desc("收付标志")]
        public int RPFlag{ get; set; }
        [Desc("收付标志"),Derive("b.Name")]
        public string RPFlagName { get; set; }

        [Desc("销售数量")]
        public double SalesQty { get; set; }
        [Desc("销售金额")]
        public double SalesAmt { get; set; }

        [Desc("POS销售数量")]
        public double PosQty { get; set; }
        [Desc("POS销售金额")]
        public double POSAmt { get; set; }

        [Desc("批发销售数量")]
        public double PFSalesQty { get; set; }
        [Desc("批发销售金额")]
        public double PFSalesAmt { get; set; }
        [Desc("扣点金额")]
        public double PoolAmt { get; set; }

        [Desc("应付金额")]
        public double SheetAmt { get; set; }
        [Desc("已付金额")]
        public double PaidAmt { get; set; }
        [Desc("实付金额")]
        public double PayAmt { get; set; }
        [Desc("抹零金额")]
        public double SmallAmt{ get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("期初标志")]
        public string BeginSign{ get; set; }
        [Desc("原单单号")]
        public string VoucherId{ get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("c.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// Computed in memory from the two stored amounts, e.g. SheetAmt 100 and PaidAmt 30 give
        /// 70. It turns negative when PaidAmt exceeds SheetAmt, and it has no setter.
        /// </summary>
        [Desc("未付金额")]
        [Calc]
        public double NotPaidAmt
        {
            get { return SheetAmt - PaidAmt; }
        }
    }


}
