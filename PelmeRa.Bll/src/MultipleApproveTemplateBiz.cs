/*
 * Looks up the final approval stage for a sheet whose requirement depends on its amount. The
 * amount is passed as a string to MultipleApproveTemplateDao.
 */
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 多级审核模板 业务逻辑
    /// </summary>
    public partial class MultipleApproveTemplateBiz : EntityBiz<MultipleApproveTemplateBiz, MultipleApproveTemplate>
    {
        /// <summary>
        /// 单据按金额所需的最终审核结点, 无模板时为 -1
        /// </summary>
        public virtual int GetMaxStageIdOfSheetByAmt(string sheetId, string branchId, string sheetAmt)
        {
            // sheetAmt is handed over unparsed, so any conversion happens in the Dao.
            return Get<MultipleApproveTemplateDao>().GetMaxStageIdOfSheetByAmt(sheetId, branchId, sheetAmt);
        }
    }
}
