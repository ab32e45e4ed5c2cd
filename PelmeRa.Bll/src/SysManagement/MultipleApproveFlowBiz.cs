/*
 * Passes multi-level approval node operations to MultipleApproveFlowDao. These cover the amount
 * bounds a node may take between its neighbours, shifting sequence numbers when a node is
 * inserted, and moving nodes from a temporary template id to the saved one.
 */
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 多级审核流程(结点) 业务逻辑
    /// </summary>
    public partial class MultipleApproveFlowBiz : EntityBiz<MultipleApproveFlowBiz, MultipleApproveFlow>
    {
        /// <summary>
        /// 结点的金额上限(后面结点的最小阈值), 无则为负
        /// </summary>
        public virtual int GetMaxThreasholdAmt(int seqNum, int templateId, int flowId)
        {
            // seqNum, templateId and flowId are handed on unchanged; the comparison against
            // neighbouring nodes is done by the DAO.
            return Get<MultipleApproveFlowDao>().GetMaxThreasholdAmt(seqNum, templateId, flowId);
        }

        /// <summary>
        /// 结点的金额下限(前面结点的最大阈值), 无则为负
        /// </summary>
        public virtual int GetMinThreasholdAmt(int seqNum, int templateId, int flowId)
        {
            return Get<MultipleApproveFlowDao>().GetMinThreasholdAmt(seqNum, templateId, flowId);
        }

        /// <summary>
        /// 插入结点时, 其后的结点序号加一
        /// </summary>
        public virtual void UpdateSeqAddOne(int insertSeq, int templateId)
        {
            // Only existing sequence numbers change; this call inserts no node itself.
            Get<MultipleApproveFlowDao>().UpdateSeqAddOne(insertSeq, templateId);
        }

        /// <summary>
        /// 新模板保存后, 把暂存在旧模板号下的结点移到新模板号
        /// </summary>
        public virtual void UpdateTempId(int oldTemplateId, int templateId)
        {
            // Every node under oldTemplateId is reassigned in one call, so it can only run once
            // the new template id exists.
            Get<MultipleApproveFlowDao>().UpdateTempId(oldTemplateId, templateId);
        }
    }
}
