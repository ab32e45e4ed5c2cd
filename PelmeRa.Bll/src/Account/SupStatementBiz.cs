/*
 * Supplier statements. SupStatementBiz approves them in one transaction: the approval, then the
 * stage, then the ApproveSupStatement procedure. SupStatementFill builds a new statement from a
 * source sheet. Entry makes one line from a quantity, price and amount. Fill takes such lines,
 * sets the header from the source sheet id, renumbers the lines and totals their supplier amounts.
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 供应商对账单 业务逻辑
    /// </summary>
    public partial class SupStatementBiz : EntityBiz<SupStatementBiz, SupStatement>
    {
        /// <summary>
        /// 审核：写审核人与审核阶段，再由过程 ApproveSupStatement 记账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<SupStatement>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveSupStatement proc = new ApproveSupStatement();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 由来源单据(验收、退货、促销补差)填新对账单
    /// </summary>
    internal static class SupStatementFill
    {
        /// <summary>
        /// 对账单抬头取来源单据；每行来源明细成一行对账明细(供应商与系统数量、价格相同，差额为 0)，
        /// 对账金额为明细金额合计
        /// </summary>
        internal static void Fill(SupStatement entity, string sheetId, string supplierId, string branchId, System.Collections.Generic.IEnumerable<SupStatementEntry> entries)
        {
            // The sheet type is the first two characters of the source id in upper case, so
            // "ri0001" gives "RI". An id shorter than two characters gives an empty type.
            entity.SheetType = BaseUtil.VarToStr(sheetId).Length >= 2 ? sheetId.Substring(0, 2).ToUpper() : "";
            entity.VoucherId = sheetId;
            entity.SupplierId = supplierId;
            // An existing branch is kept; branchId only fills a missing one.
            if (string.IsNullOrEmpty(entity.BranchId))
            {
                entity.BranchId = branchId;
            }
            double amt = 0;
            // Old details are dropped first, so a refill replaces the lines instead of appending
            // to them. Sequence then counts 0, 1, 2 in order.
            entity.Details.Clear();
            foreach (SupStatementEntry s in entries)
            {
                s.SheetId = entity.Id;
                s.Sequence = entity.Details.Count;
                entity.Details.Add(s);
                amt += s.SupplierAmt;
            }
            // The total comes from SupplierAmt. The supplier and voucher amounts get the same sum,
            // and the balance is zero.
            entity.SupplierAmt = amt;
            entity.VoucherAmt = amt;
            entity.BalanceAmt = 0;
        }

        /// <summary>
        /// 一行对账明细：系统金额按两位小数取整
        /// </summary>
        internal static SupStatementEntry Entry(string itemId, double qty, double price, double amt)
        {
            SupStatementEntry s = new SupStatementEntry();
            s.ItemId = itemId;
            s.SupplierQty = qty;
            s.SupplierPrice = price;
            s.SupplierAmt = amt;
            s.SystemQty = qty;
            s.SystemPrice = price;
            // qty*price is formatted to two decimals and parsed back: 2 × 0.333 = 0.666 becomes
            // "0.67", which is 0.67.
            s.SystemAmt = BaseUtil.VarToFloat((qty * price).ToString("f2"));
            s.BalanceQty = 0;
            s.BalancePrice = 0;
            s.BalanceAmt = 0;
            s.ActualQty = qty;
            s.ActualPrice = price;
            // The actual amount takes the rounded system amount, not the amt that was passed in,
            // so it can differ from SupplierAmt.
            s.ActualAmt = s.SystemAmt;
            return s;
        }
    }
}
