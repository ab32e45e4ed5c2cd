/*
 * Manages promotion stop sheets: rewriting their lines, approval, lookups by promotion, a one-step
 * stop and a paged promotion list. Line rewrites and the one-step stop run as transactions.
 * Approval goes through PromotionCancelDao in both UpdateApprove and OneStepStop, so both paths
 * apply the same approval.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 促销终止单 业务逻辑
    /// </summary>
    public partial class PromotionCancelBiz : EntityBiz<PromotionCancelBiz, PromotionCancel>
    {
        /// <summary>
        /// 重写终止单的商品明细：先删该单旧明细，再插入给定明细
        /// </summary>
        [Transaction]
        public virtual void AddEntry(List<PromotionCancelEntry> details)
        {
            PromotionCancelDao dao = Get<PromotionCancelDao>();
            // Records which sheets have already had their old lines deleted, so each sheet is
            // cleared once, before its first new line. SheetIds P1, P1, P2 give: delete P1,
            // insert, insert, delete P2, insert.
            HashSet<string> cleared = new HashSet<string>();
            foreach (PromotionCancelEntry e in details)
            {
                // A null SheetId is stored as an empty string, so null and empty ids share one
                // slot and only the first of them triggers a delete.
                if (cleared.Add(e.SheetId ?? string.Empty))
                {
                    dao.DeleteEntry(e.SheetId);
                }
                dao.InsertEntry(e);
            }
        }

        /// <summary>删除终止单的全部商品明细</summary>
        public virtual bool DeleteEntry(string sheetId)
        {
            return Get<PromotionCancelDao>().DeleteEntry(sheetId);
        }

        /// <summary>审核终止单，并按终止范围使促销单(或其明细)失效</summary>
        public virtual bool UpdateApprove(string sheetNo, string userNo)
        {
            // Returns the Dao's result. Approval and invalidating the promotion happen inside the
            // Dao.
            return Get<PromotionCancelDao>().UpdateApprove(sheetNo, userNo);
        }

        /// <summary>促销单是否已有终止单</summary>
        public virtual bool IsExistByVoucherId(string voucherId)
        {
            return Get<PromotionCancelDao>().IsExistByVoucherId(voucherId);
        }

        /// <summary>促销单的终止单号，没有为空串</summary>
        public virtual string GetPromotionCalcelIdByVoucherId(string voucherId)
        {
            return Get<PromotionCancelDao>().GetPromotionCalcelIdByVoucherId(voucherId);
        }

        /// <summary>
        /// 一步终止：为促销单生成一张全部终止的终止单(PP)并审核，促销单随之失效
        /// </summary>
        [Transaction]
        public virtual string OneStepStop(string promotionId, string organNo, string operId, string operBranchId)
        {
            // The promotion must exist, since its customer class, dates and weekday settings are
            // copied onto the stop sheet.
            PromotionM pm = Session.Load<PromotionM>(promotionId);
            PromotionCancel cancel = new PromotionCancel();
            // A new PP sheet number is drawn for organNo.
            cancel.Id = MiscBiz.Proxy.GetSheetNo("PP", organNo);
            cancel.Type = "PP";
            cancel.VoucherId = promotionId;
            cancel.VipClsId = pm.VipClsId;
            cancel.BeginDate = pm.BeginDate;
            cancel.EndDate = pm.EndDate;
            cancel.WeekdayFlag = pm.WeekdayFlag;
            cancel.WeekdayStr = pm.WeekdayStr;
            // CancelFlag true with CancelTimeFlag false marks the whole promotion as stopped
            // rather than a time range.
            cancel.CancelFlag = true;
            cancel.CancelTimeFlag = false;
            cancel.OperId = operId;
            cancel.OperBranchId = operBranchId;
            cancel.OperDate = DateTime.Now;
            cancel.Memo = "一步终止";
            cancel.IsNewEntity = true;
            Session.Insert(cancel);
            // Approving right after the insert in the same transaction means a failed approval
            // also removes the new sheet.
            Get<PromotionCancelDao>().UpdateApprove(cancel.Id, operId);
            return cancel.Id;
        }

        /// <summary>
        /// 促销单选择 (Bi_Pr_Select_Promotion), paged by the pager when one is given.
        /// </summary>
        public virtual List<PromotionM> ListByProc(IPagerInfo info, string operId, string operBranchId, string operSuperGrantFlag, string promotionId)
        {
            PromotionProc proc = new PromotionProc();
            proc.OperId = operId;
            proc.OperBranchId = operBranchId;
            proc.OperSuperGrantFlag = operSuperGrantFlag;
            proc.PromotionId = promotionId;
            // The pager index is zero-based and the procedure's page is one-based, so index 2 asks
            // for page 3. Without a pager, both page values are 0.
            proc.CurrentPage = info != null ? info.GetActiveIndex() + 1 : 0;
            proc.PageSize = info != null ? info.GetPageSize() : 0;
            DataTable dt = Session.GetProcDataTable(proc);
            if (info != null)
            {
                // TotalSize is read after the procedure runs, and only when a pager is given.
                info.SetRecordCount(proc.TotalSize);
            }
            return Session.ListFromTable<PromotionM>(dt);
        }
    }
}
