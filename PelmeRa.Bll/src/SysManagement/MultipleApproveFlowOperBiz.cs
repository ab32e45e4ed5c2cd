/*
 * Replaces the approvers of a multi-level approval node. The DAO clears the node's existing
 * approvers, then each role and each person is inserted with a flag telling them apart.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 多级审核结点的审核人(Flag 0 人员, 1 角色) 业务逻辑
    /// </summary>
    public partial class MultipleApproveFlowOperBiz : EntityBiz<MultipleApproveFlowOperBiz, MultipleApproveFlowOper>
    {
        /// <summary>
        /// 结点的审核角色与人员换成roleIds、operIds; 结点改号时(oldFlowId &gt; 0)旧号下的也清掉
        /// </summary>
        public virtual void SetFlowOperIds(int oldFlowId, int newFlowId, List<string> roleIds, List<string> operIds)
        {
            MultipleApproveFlowOperDao dao = Get<MultipleApproveFlowOperDao>();
            // An oldFlowId of zero or less means the node kept its id, so only the new id is
            // cleared.
            if (oldFlowId > 0)
            {
                dao.DeleteOpersOfFlow(oldFlowId);
            }
            // Clearing the new id as well makes the call a full replacement even when the node was
            // not renumbered.
            dao.DeleteOpersOfFlow(newFlowId);
            foreach (string roleId in roleIds)
            {
                // Roles are stored with Flag 1 and people with Flag 0, in the same table keyed by
                // FlowId.
                InsertOper(newFlowId, roleId, 1);
            }
            foreach (string operId in operIds)
            {
                InsertOper(newFlowId, operId, 0);
            }
        }

        private void InsertOper(int flowId, string operId, int flag)
        {
            // One parameterised insert per approver; no duplicate check is made here.
            Session.Execute("insert into MultipleApproveFlowOper (OperId, Flag, FlowId) values (@OperId, @Flag, @FlowId)",
                new SqlParameter("@OperId", operId), new SqlParameter("@Flag", flag), new SqlParameter("@FlowId", flowId));
        }
    }
}
