/*
 * Stores one salesperson's monthly targets for a MonthYear string: sales amount, new member count
 * and deposit amount. The operator name and both branch fields come through the joins from the
 * operator's own row, so they follow whatever branch that operator record points to at query time.
 */
using LanteTec.Model;

namespace PelmeRa.Model.Analysis
{
    [DescAttribute("业务人员绩效考核表")]
    [Table("OperatorMonthSalesPlan")]
    [JoinTables(@" left join Operator b on b.Id = a.OperatorId
                   left join Branch c ON c.Id = b.BranchId ")]
    public class OperatorMonthSalesPlan : Entity
    {
        [PK]
        [DescAttribute("流水号")]
        public int FlowId
        {
            get;
            set;
        }

        [DescAttribute("业务员编码")]
        public string OperatorId
        {
            get;
            set;
        }

        [DescAttribute("业务员名称")]
        [Derive("b.Name")]
        public string OperatorName
        {
            get;
            set;
        }

        [DescAttribute("年月")]
        public string MonthYear
        {
            get;
            set;
        }

        [DescAttribute("销售目标")]
        public double SalesTarget
        {
            get;
            set;
        }

        [DescAttribute("新增会员人数")]
        public int VipCountTarget
        {
            get;
            set;
        }

        [DescAttribute("充值金额")]
        public double DepositAmtTarget
        {
            get;
            set;
        }

        [DescAttribute("机构编码")]
        [Derive("c.Id")]
        
        public string BranchId
        {
            get;
            set;
        }

        [DescAttribute("机构名称")]
        [Derive("c.Name")]

        public string BranchName
        {
            get;
            set;
        }

        /// <summary>
        /// The fields looked up by name, as in SearchBy(OperatorMonthSalesPlan.fld.OperatorId.Name, ...).
        /// </summary>
        public static class fld
        {
            /// <summary>
            /// Each read looks the field up again by this string, which has to stay equal to the
            /// property name for GetField to find it.
            /// </summary>
            public static EntityFieldInfo OperatorId { get { return EntityGlobal.Instance.GetEntityInfo(typeof(OperatorMonthSalesPlan)).GetField("OperatorId"); } }
            public static EntityFieldInfo MonthYear { get { return EntityGlobal.Instance.GetEntityInfo(typeof(OperatorMonthSalesPlan)).GetField("MonthYear"); } }
        }
    }
}
