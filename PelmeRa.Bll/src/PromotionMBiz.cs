/*
 * Creates a gift-ticket activity for a promotion sheet by passing the sheet number, name, memo,
 * string dates and operator straight to PromotionMDao and returning its bool result.
 */
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 促销单 业务逻辑
    /// </summary>
    public partial class PromotionMBiz : EntityBiz<PromotionMBiz, PromotionM>
    {
        /// <summary>
        /// 生成券活动
        /// </summary>
        public virtual bool SetGiftTicketActivity(string sheetNo, string activityName, string memo, string beginDate, string endDate, string operId, string operBranchId)
        {
            return Get<PromotionMDao>().SetGiftTicketActivity(sheetNo, activityName, memo, beginDate, endDate, operId, operBranchId);
        }
    }
}
