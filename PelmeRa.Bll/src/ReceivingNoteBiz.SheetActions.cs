/*
 * Handles receiving note sheet actions. Approve can first save a red-reversal sheet and mark the
 * original as reversed; it then approves whichever sheet applies and runs ApproveReceivingNote on
 * it. SheetTrans runs a conversion procedure and returns its output number. The remaining methods
 * forward sheet, item and branch keys to ReceivingNoteDao.
 */
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class ReceivingNoteBiz
    {
        /// <summary>
        /// 审核验收单; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, ReceivingNote redSheet = null, ReceivingNote old = null)
        {
            string sheetId = sheetNo;
            // The reversal path needs both redSheet and old; if only one is passed, both are
            // ignored and sheetNo is approved. On the reversal path sheetNo is not used: the red
            // sheet's own Id is approved.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<ReceivingNote>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveReceivingNote proc = new ApproveReceivingNote();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 打印次数加一
        /// </summary>
        public virtual int AddPrintCount(string sheetId)
        {
            return Get<ReceivingNoteDao>().AddPrintCount(sheetId);
        }

        /// <summary>
        /// 引用此验收单的后续单据(Caption 为说明)
        /// </summary>
        public virtual DataTable IsQuoted(string sheetId)
        {
            return DbUtil.ConvertTable(Get<ReceivingNoteDao>().IsQuoted(sheetId));
        }

        /// <summary>
        /// 由此单转出的配送/调出单号
        /// </summary>
        public virtual DataTable GetTrans(string voucherId, string sheetType)
        {
            return DbUtil.ConvertTable(Get<ReceivingNoteDao>().GetTrans(voucherId, sheetType));
        }

        /// <summary>
        /// 验收单转配送/调出单(Pm_Pr_Auto_SheetTrans), 返回新单号
        /// </summary>
        [Transaction]
        public virtual string SheetTrans(string sheetId, string sheetType, string outBranchId, string inBranchId, string operId, string operBranchId)
        {
            SheetTrans proc = new SheetTrans();
            proc.SheetId = sheetId;
            proc.SheetType = sheetType;
            proc.OutBranchId = outBranchId;
            proc.InBranchId = inBranchId;
            proc.OperId = operId;
            proc.OperBranchId = operBranchId;
            Session.ExecProc(proc);
            // The new sheet number is read back from the procedure's SheetNoOutput field after the
            // procedure has run.
            return BaseUtil.VarToStr(proc.SheetNoOutput);
        }

        /// <summary>
        /// 订单(或直通单)某条码尚可验收的数量
        /// </summary>
        public virtual double getOrderQtyByBarcode(string voucherId, string itemId, string barcode, string id, string branchId)
        {
            return Get<ReceivingNoteDao>().GetOrderQtyByBarcode(voucherId, itemId, barcode, id, branchId);
        }
    }
}
