/*
 * Maps one branch's yearly sales plan. It is shaped like the monthly plan but has a gross margin
 * rate in place of a profit amount. The branch name comes from the Branch join, and user filtering
 * is declared on a.BranchId.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构年销售计划
    /// </summary>
    [Desc("机构年销售计划表")]
    [Table("BranchYearSalesPlan")]
    [UserFilter(" a.BranchId")]
    [JoinTables(" left join Branch b on b.Id = a.BranchId ")]
    public class BranchYearSalesPlan : Entity
    {
        [PK, Desc("流水号")]
        public int FlowId { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("机构名称"), Derive("b.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// Named MonthYear as in the monthly plan, but described here as the year.
        /// </summary>
        [Desc("年份")]
        public string MonthYear { get; set; }
        [Desc("销售目标")]
        public double SalesTarget { get; set; }
        [Desc("销售毛利率")]
        public double SalesRate { get; set; }
        [Desc("新增会员人数")]
        public int VipCountTarget { get; set; }
        [Desc("充值金额")]
        public double DepositAmtTarget { get; set; }
    }
}
