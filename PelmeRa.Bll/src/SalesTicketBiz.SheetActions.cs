/*
 * Sales ticket actions: approval with an optional red reversal in one transaction, plus thin
 * queries over SalesTicketDao. The queries cover print counts, payment methods, batch approval
 * info and sheets that quote a ticket; DataTable results come from DbUtil.ConvertTable.
 */
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Sale;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class SalesTicketBiz
    {
        /// <summary>
        /// 审核; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, SalesTicket redSheet = null, SalesTicket old = null)
        {
            string sheetId = sheetNo;
            // Reversal needs both sheets. The red sheet is inserted and the original updated
            // before approval, so the approval and the procedure both act on the red sheet's Id.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<SalesTicket>(sheetId, userNo);
            // The stage is set after the approval flag and before ApproveSalesTicket runs, all
            // inside the same transaction.
            BizShare.SetMaxStage(this, sheetId);
            ApproveSalesTicket proc = new ApproveSalesTicket();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 打印次数加一
        /// </summary>
        public virtual int AddPrintCount(string sheetId)
        {
            return Get<SalesTicketDao>().AddPrintCount(sheetId);
        }

        /// <summary>
        /// 默认付款方式
        /// </summary>
        public virtual string getPayWay()
        {
            return Get<SalesTicketDao>().getPayWay();
        }

        /// <summary>
        /// 满足条件的付款方式
        /// </summary>
        public virtual DataTable GetPayWay(string where)
        {
            return DbUtil.ConvertTable(Get<SalesTicketDao>().GetPayWay(where));
        }

        /// <summary>
        /// 批量审核用的销售单审核状态与金额
        /// </summary>
        public virtual DataTable GetSalesTicketApproveInfo(string salesIds)
        {
            // salesIds is passed on unchanged, so its format is whatever the DAO expects.
            return DbUtil.ConvertTable(Get<SalesTicketDao>().GetSalesTicketApproveInfo(salesIds));
        }

        /// <summary>
        /// 引用此销售单的后续单据(Caption 为说明)
        /// </summary>
        public virtual DataTable IsQuoted(string sheetId, string branchId, string approveDate)
        {
            return DbUtil.ConvertTable(Get<SalesTicketDao>().IsQuoted(sheetId, branchId, approveDate));
        }
    }
}
