/*
 * Approves a logistics send sheet in one transaction, recording the approver and then setting its
 * approval stage.
 */
using LanteTec.Bll;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Bll.Delivery
{
    /// <summary>
    /// 物流发货单 业务逻辑
    /// </summary>
    public partial class LogisticsSendItemBiz : EntityBiz<LogisticsSendItemBiz, LogisticsSendItem>
    {
        /// <summary>
        /// 审核: 发货单无库存过账, 只置审核标志与审批阶段
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<LogisticsSendItem>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
        }
    }
}
