/*
 * Supplies lookup data for operator pages: operator codes by role name, an operator's delivery
 * branches, and all salesmen. Each call reads through OperatorDao and converts the reader to a
 * DataTable.
 */
using System.Collections.Generic;
using System.Data;
using PelmeRa.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    public partial class OperatorBiz
    {
        /// <summary>
        /// 角色名下的操作员编码（操作员选择按角色过滤）
        /// </summary>
        public virtual List<string> GetOperByRoleName(string roleName)
        {
            // An empty list, not null, is returned when the role has no operators.
            List<string> operIds = new List<string>();
            foreach (DataRow row in DbUtil.ConvertTable(Get<OperatorDao>().GetOperByRoleName(roleName)).Rows)
            {
                // Each row's OperId column is added as a string via VarToStr, in row order.
                operIds.Add(BaseUtil.VarToStr(row["OperId"]));
            }
            return operIds;
        }

        /// <summary>
        /// 操作员有配送权限的机构(FlowId, BranchId, BranchName)
        /// </summary>
        public virtual DataTable GetDeliveryBranchGrant(string operId)
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetDeliveryBranchGrant(operId));
        }

        /// <summary>
        /// 全部业务员
        /// </summary>
        public virtual DataTable GetAllSalesMan()
        {
            return DbUtil.ConvertTable(Get<OperatorDao>().GetAllSalesMan());
        }
    }
}
