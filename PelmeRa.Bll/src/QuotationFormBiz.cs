/*
 * Approves quotation sheets in a fixed order: Session.Approve records the approval by userNo,
 * BizShare.SetMaxStage sets the stage, and then the ApproveQuotationForm procedure runs for the
 * sheet number.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 报价单 业务逻辑
    /// </summary>
    public partial class QuotationFormBiz : EntityBiz<QuotationFormBiz, QuotationForm>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<QuotationForm>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveQuotationForm proc = new ApproveQuotationForm();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
