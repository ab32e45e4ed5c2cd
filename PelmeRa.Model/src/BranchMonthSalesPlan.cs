/*
 * Maps one branch's sales plan for a single month, with targets for sales, gross profit, new
 * members and top-up amount. The branch name comes from the Branch join, and user filtering is
 * declared on a.BranchId.
 */
using LanteTec.Model;


namespace PelmeRa.Model
{
    /// <summary>
    /// 机构月销售计划
    /// </summary>
    [Desc("机构月销售计划表")]
    [Table("BranchMonthSalesPlan")]
    [UserFilter(" a.BranchId")]
    [JoinTables(" left join Branch b on b.Id = a.BranchId")]
    public class BranchMonthSalesPlan: Entity
    {
        [PK,Desc("流水号")]
        public int FlowId { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称"), Derive("b.Name")]
        public string BranchName { get; set; }
        /// <summary>
        /// Kept as a string rather than a date.
        /// </summary>
        [Desc("年月")]
        public string MonthYear { get; set; }
        [Desc("销售目标")]
        public double SalesTarget { get; set; }
        [Desc("毛利目标")]
        public double ProfitTarget { get; set; }
        [Desc("新增会员人数")]
        public int VipCountTarget { get; set; }
        [Desc("充值金额")]
        public double DepositAmtTarget { get; set; }
    }
}
