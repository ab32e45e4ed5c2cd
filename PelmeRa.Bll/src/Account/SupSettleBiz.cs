/*
 * Supplier settlement logic. When reversing, Approve inserts the red sheet and marks the original,
 * then approves the chosen sheet id, sets its stage and runs the ApproveSupSettle procedure. Every
 * amount getter calls SupSettleDao.GetSheetAmt with a fixed query per sheet type. Some read a
 * header amount (SheetAmt or VoucherAmt) by Id; others sum SubAmt over the entries by SheetId.
 */
using System;
using LanteTec.Bll;
using PelmeRa.Dal.Account;
using PelmeRa.Model;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 供应商结算单 业务逻辑
    /// </summary>
    public partial class SupSettleBiz : EntityBiz<SupSettleBiz, SupSettle>
    {
        /// <summary>
        /// 审核；传入红冲单与原单时先保存红冲单、把原单标为已红冲(RedState "1")，审核的是红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, SupSettle redSheet = null, SupSettle old = null)
        {
            string sheetId = sheetNo;
            // A reversal needs both objects. The red sheet is inserted here, and then the original
            // is updated to point at it.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<SupSettle>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveSupSettle proc = new ApproveSupSettle();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 供应商末次结算日期；从未结算为 DateTime.MinValue
        /// </summary>
        public virtual DateTime GetLastPayDate(string supplierId)
        {
            return Get<SupSettleDao>().GetLastPayDate(supplierId);
        }

        /// <summary>供应商费用单金额</summary>
        public virtual double GetSupExpense(string sheetId)
        {
            // The SQL is fixed text; only sheetId is passed, as the @SheetId parameter.
            return Get<SupSettleDao>().GetSheetAmt("SELECT SheetAmt FROM dbo.SupExpenseOrder WHERE Id=@SheetId", sheetId);
        }

        /// <summary>供应商预付款单金额</summary>
        public virtual double GetSupPay(string sheetId)
        {
            return Get<SupSettleDao>().GetSheetAmt("SELECT SheetAmt FROM dbo.SupAdvPayment WHERE Id=@SheetId", sheetId);
        }

        /// <summary>供应商对账单金额</summary>
        public virtual double GetSupStatementPay(string sheetId)
        {
            return Get<SupSettleDao>().GetSheetAmt("SELECT VoucherAmt FROM dbo.SupStatement WHERE Id=@SheetId", sheetId);
        }

        /// <summary>验收入库单金额(明细金额合计)</summary>
        public virtual double GetReceivingPay(string sheetId)
        {
            // Sheets of this kind are totalled from their entries by SheetId, not read from a
            // header: entries of 10.5 and 4.5 give 15.
            return Get<SupSettleDao>().GetSheetAmt("SELECT SUM(SubAmt) FROM dbo.ReceivingNoteEntry WHERE SheetId=@SheetId", sheetId);
        }

        /// <summary>采购退货单金额(明细金额合计)</summary>
        public virtual double GetReturningPay(string sheetId)
        {
            return Get<SupSettleDao>().GetSheetAmt("SELECT SUM(SubAmt) FROM dbo.ReturningEntry WHERE SheetId=@SheetId", sheetId);
        }

        /// <summary>促销补差单金额(明细金额合计)</summary>
        public virtual double GetPromotionMarginPay(string sheetId)
        {
            return Get<SupSettleDao>().GetSheetAmt("SELECT SUM(SubAmt) FROM dbo.PromotionMarginEntry WHERE SheetId=@SheetId", sheetId);
        }

        /// <summary>采购成本调整单金额</summary>
        public virtual double GetReceivingCostAdjustPay(string sheetId)
        {
            return Get<SupSettleDao>().GetSheetAmt("SELECT SheetAmt FROM dbo.ReceivingCostAdjust WHERE Id=@SheetId", sheetId);
        }
    }
}
