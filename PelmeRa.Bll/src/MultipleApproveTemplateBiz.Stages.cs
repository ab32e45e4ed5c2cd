/*
 * Stage look-ups for multi-level approval templates. Each method passes its arguments to
 * MultipleApproveTemplateDao and returns the Dao's result unchanged, so the template and stage
 * rules are set by the Dao's queries.
 */
using System.Collections.Generic;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 多级审核模板: the stage look-ups the sheet pages and MultiApproveController call.
    /// </summary>
    public partial class MultipleApproveTemplateBiz
    {
        /// <summary>
        /// 单据类型在机构下所用的模板Id, 无模板时为空
        /// </summary>
        public virtual string GetTemplateIdOfSheet(string sheetType, string branchId)
        {
            return Get<MultipleApproveTemplateDao>().GetTemplateIdOfSheet(sheetType, branchId);
        }

        /// <summary>
        /// 单据所需的最终审核结点, 无模板时为 -1
        /// </summary>
        public virtual int GetMaxStageIdOfSheet(string sheetId, string branchId)
        {
            return Get<MultipleApproveTemplateDao>().GetMaxStageIdOfSheet(sheetId, branchId);
        }

        /// <summary>
        /// 当前结点之后的下一审核结点
        /// </summary>
        public virtual int GetNextStageId(string branchId, string sheetId, int curStageId)
        {
            // The Dao takes sheetId before branchId, the reverse of this method's parameter order.
            // Keep the swap when editing the call.
            return Get<MultipleApproveTemplateDao>().GetNextStageIdOfSheet(sheetId, branchId, curStageId);
        }

        /// <summary>
        /// 当前结点之前的审核结点 (回退用)
        /// </summary>
        public virtual int GetPrevStageId(string branchId, string sheetId, int curStageId)
        {
            // Same swapped order as GetNextStageId: sheetId, then branchId, then the current
            // stage.
            return Get<MultipleApproveTemplateDao>().GetPrevStageIdOfSheet(sheetId, branchId, curStageId);
        }

        /// <summary>
        /// 操作员能否审核单据类型在机构下的该结点
        /// </summary>
        public virtual bool IfCanApproveInFlow(string operId, string sheetType, string branchId, int stageId)
        {
            // The arguments go to the Dao in the same order they arrive: operator, sheet type,
            // branch, stage.
            return Get<MultipleApproveTemplateDao>().IfCanApproveInFlow(operId, sheetType, branchId, stageId);
        }

        /// <summary>
        /// 同单据类型的其他模板已包含的机构
        /// </summary>
        public virtual List<string> LoadIncluedBranchIds(string templateId, string sheetType)
        {
            // Both templateId and sheetType go to the Dao, which returns the branch list.
            return Get<MultipleApproveTemplateDao>().LoadIncluedBranchIds(templateId, sheetType);
        }
    }
}
