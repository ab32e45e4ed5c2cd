/*
 * Records a prepayment line attached to an allied-supplier settlement sheet through SheetId and
 * Sequence: the original voucher, paying branch, amount and date. The branch name comes from a
 * join on BranchId.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.Account
{
    [DescAttribute("联营供应商结算单子表扩展")]
    [Table("AlliedSupSettleExtra")]
    [JoinTables(" left join Branch b on b.id=a.BranchId")]
    public class AlliedSupSettleExtra : Entity
    {
        [PK]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        [DescAttribute("单据编号")]
        public string SheetId { get; set; }

        [DescAttribute("序号")]
        public int Sequence { get; set; }

        [DescAttribute("原始单号")]
        public string VoucherId { get; set; }

        /// <summary>
        /// Constant: every row reports the same sheet type name '供应商预付款单' (supplier prepayment
        /// sheet), whatever its VoucherId.
        /// </summary>
        [DescAttribute("单据类型")]        
        [Calc]
        public string SheetTypeName
        {
            get { return "供应商预付款单"; }
        }

        [DescAttribute("机构编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// Read from b.Name of the branch join on BranchId, and null when no branch matches.
        /// </summary>
        [DescAttribute("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        [DescAttribute("付款金额")]
        public double SheetAmt { get; set; }

        [DescAttribute("付款日期")]
        public DateTime PayDate { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }
    }
}
