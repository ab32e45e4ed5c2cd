/*
 * Approves an inquiry sheet in one transaction, recording the approver and then setting its
 * approval stage.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 询价单 业务逻辑
    /// </summary>
    public partial class InquiryFormBiz : EntityBiz<InquiryFormBiz, InquiryForm>
    {
        /// <summary>
        /// 审核: 询价单无过账, 只置审核标志与审批阶段
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<InquiryForm>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
        }
    }
}
