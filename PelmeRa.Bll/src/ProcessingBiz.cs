/*
 * Approves processing sheets and rewrites their entry lines, each as one transaction.
 */
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 加工单 业务逻辑
    /// </summary>
    public partial class ProcessingBiz : EntityBiz<ProcessingBiz, Processing>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行加工过账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo)
        {
            Session.Approve<Processing>(sheetNo, userNo);
            // The approval flag is set, then the final stage is recorded, and the
            // ApproveProcessing procedure posts the sheet last.
            BizShare.SetMaxStage(this, sheetNo);
            ApproveProcessing proc = new ApproveProcessing();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 重写加工单明细: 删去该单原有明细, 按给定顺序存入
        /// </summary>
        [Transaction]
        public virtual void AddEntry(List<ProcessingEntry> details)
        {
            // An empty or null list returns without deleting anything, so existing entries stay.
            if (details == null || details.Count == 0)
            {
                return;
            }
            // Only the first entry's SheetId is cleared, so every entry in the list is expected to
            // belong to that sheet.
            Get<ProcessingDao>().DeleteEntry(details[0].SheetId);
            foreach (ProcessingEntry entry in details)
            {
                Session.Insert(entry);
            }
        }
    }
}
