/*
 * Approves promotion margin sheets and pulls their candidate lines from retail or stock data
 * through PromotionMarginDao.
 */
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Promotion;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Bll.Promotion
{
    /// <summary>
    /// 促销毛利补差单 业务逻辑
    /// </summary>
    public partial class PromotionMarginBiz : EntityBiz<PromotionMarginBiz, PromotionMargin>
    {
        /// <summary>
        /// 审核: 补差单无库存过账, 置审核标志与审批阶段; 补差金额由供应商对账单引用
        /// (SetSupStatementBySheetId)
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, string operBranchId)
        {
            // Only the approval flag and final stage are set; no procedure runs.
            Session.Approve<PromotionMargin>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
        }

        /// <summary>
        /// 促销期间供应商商品的零售数量与进价差额(按零售提取)
        /// </summary>
        public virtual DataTable GetDetailFromRetail(string supplierId, string beginDate, string endDate, string branchIds, string voucherId)
        {
            // The raw date and branch strings go to the Dao as given, and the result is turned
            // into a DataTable.
            return DbUtil.ConvertTable(Get<PromotionMarginDao>().GetDetailFromRetail(supplierId, beginDate, endDate, branchIds, voucherId));
        }

        /// <summary>
        /// 供应商商品的库存数量与进价差额(按库存提取)
        /// </summary>
        public virtual DataTable GetDetailFromStock(string supplierId, string branchIds)
        {
            // Same conversion for the stock-based pull.
            return DbUtil.ConvertTable(Get<PromotionMarginDao>().GetDetailFromStock(supplierId, branchIds));
        }
    }
}
