/*
 * Deletes all operator and role assignments of one approval step, matching MultipleApproveFlowOper
 * rows by FlowId.
 */
using System.Data.SqlClient;
namespace PelmeRa.Dal
{
    public class MultipleApproveFlowOperDao : LanteTec.Dal.BaseDao
    {
        public void DeleteOpersOfFlow(int flowId)
        {
            Context.Execute(string.Format("delete from MultipleApproveFlowOper where FlowId={0}",
                flowId
                ));

        }
    }
}
