/*
 * Implements the purchase order sheet actions. Approving, stopping and merging run stored
 * procedures through Session.ExecProc and read their outputs back from procedure fields, while the
 * two lookups forward to PurchaseOrderDao. The smart-replenishment savers take a header table and
 * a line table joined by SheetId. They build one sheet per header row (PO, PY or the caller's
 * type) with lines numbered from 1. For each line, the shared static helpers LineAmount,
 * LineFactor and LinesOf supply the unit factor, actual quantity, amount and unit price.
 */
using System;
using System.Data;
using System.Linq;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class PurchaseOrderBiz
    {
        /// <summary>
        /// 审核采购订单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // The ApprovePurchaseOrder procedure runs only after the approval flag and stage have
            // been written.
            Session.Approve<PurchaseOrder>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApprovePurchaseOrder proc = new ApprovePurchaseOrder();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 终止已审核的采购订单; message 为空表示成功
        /// </summary>
        [Transaction]
        public virtual void OrderStop(string sheetNo, string userNo, string cancelReason, ref string message)
        {
            StopPurchaseOrder proc = new StopPurchaseOrder();
            proc.SheetId = sheetNo;
            proc.CancelOper = userNo;
            // The cancel time is sent as text with minute precision, so seconds are dropped; a
            // stop at 14:05:37 is recorded as 14:05.
            proc.CancelDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            proc.CancelReason = cancelReason;
            Session.ExecProc(proc);
            // The outcome reaches the caller only through message. This method does not throw when
            // the procedure reports a non-empty one.
            message = BaseUtil.VarToStr(proc.Message);
        }

        /// <summary>
        /// 供应商在机构的自营建议采购商品
        /// </summary>
        public virtual DataTable GetAutoPurchaseSelf(string supplierId, string branchId)
        {
            // Unlike the neighbouring readers, this returns the DAO's DataTable directly, without
            // DbUtil.ConvertTable.
            return Get<PurchaseOrderDao>().GetAutoPurchaseSelf(supplierId, branchId);
        }

        /// <summary>
        /// 可合并的采购订单
        /// </summary>
        public virtual DataTable SearchNeedMergeSheet(string operId, string supplierId, string branchId, string sheetIds, string strSql)
        {
            return DbUtil.ConvertTable(Get<PurchaseOrderDao>().SearchNeedMergeSheet(operId, supplierId, branchId, sheetIds, strSql));
        }

        /// <summary>
        /// 合并采购订单(';'分隔), 返回合并后的新单号
        /// </summary>
        [Transaction]
        public virtual string MergeSheet(string sheetIds, string operId, string operBranchId)
        {
            MergeSheetPurchaseOrder proc = new MergeSheetPurchaseOrder();
            // The whole list goes to the procedure as one string. Nothing is split or checked
            // here, and the new number comes back through SheetIdOutput.
            proc.SheetId = sheetIds;
            proc.OperId = operId;
            proc.OperBranchId = operBranchId;
            Session.ExecProc(proc);
            return BaseUtil.VarToStr(proc.SheetIdOutput);
        }

        // 行金额: 条码单位的进价已是采购单位价(数量×进价), 否则进价按包装因子折算(数量×进价×因子)
        static double LineAmount(DataRow line)
        {
            // Example: PurchaseQty 2 and PurchasePrice 5 with factor 12 give 2 × 5 = 10 when the
            // trimmed UnitBarcodeFlag is "1", and 2 × 5 × 12 = 120 otherwise. This uses the raw
            // factor rather than LineFactor's fallback, so a factor of 0 gives an amount of 0 on
            // non-unit-barcode lines.
            double qty = BaseUtil.VarToFloat(line["PurchaseQty"]);
            double price = BaseUtil.VarToFloat(line["PurchasePrice"]);
            return BaseUtil.VarToStr(line["UnitBarcodeFlag"]).Trim() == "1"
                ? qty * price
                : qty * price * BaseUtil.VarToFloat(line["PurchaseUnitFactor"]);
        }

        /// <summary>
        /// Returns the line's PurchaseUnitFactor when it is positive and 1 otherwise. A zero or
        /// negative factor counts as one unit: 0 gives 1, and 6 gives 6.
        /// </summary>
        static double LineFactor(DataRow line)
        {
            double factor = BaseUtil.VarToFloat(line["PurchaseUnitFactor"]);
            return factor > 0 ? factor : 1;
        }

        /// <summary>
        /// Selects every row whose trimmed SheetId equals sheetId under ordinal, case-sensitive
        /// string equality, in the order DataTable.Select() returns rows. The whole lines table is
        /// scanned once for each header.
        /// </summary>
        static DataRow[] LinesOf(DataTable lines, string sheetId)
        {
            return lines.Select().Where(r => BaseUtil.VarToStr(r["SheetId"]).Trim() == sheetId).ToArray();
        }

        /// <summary>
        /// 智能补货生成单据: 表头每行(单号、机构、供应商)一张单据, 明细取同单号的行。sheetType "0" 为采购订单
        /// (PO), 其他为采购预退单(PY)。单据未审核。
        /// </summary>
        [Transaction]
        public virtual void AutoPurchaseSave(string sheetType, string operBranchId, DataTable headers, DataTable lines)
        {
            foreach (DataRow head in headers.Rows)
            {
                // The header id is trimmed to match LinesOf, which trims the line side. A header
                // with no matching lines still yields a sheet with no details.
                string sheetId = BaseUtil.VarToStr(head["SheetId"]).Trim();
                // Line numbering restarts at 1 for each sheet.
                int sequence = 1;
                // Any sheetType other than exactly "0", including null, builds a pre-return sheet
                // instead.
                if (sheetType == "0")
                {
                    PurchaseOrder po = new PurchaseOrder();
                    po.Id = sheetId;
                    po.Type = "PO";
                    po.BranchId = BaseUtil.VarToStr(head["BranchId"]).Trim();
                    po.SupplierId = BaseUtil.VarToStr(head["SupplierId"]).Trim();
                    po.Amount = BaseUtil.VarToFloat(head["Amount"]);
                    po.OperId = BaseUtil.VarToStr(head["OperId"]);
                    po.OperDate = BaseUtil.VarToDate(head["OperDate"]);
                    po.OperBranchId = operBranchId;
                    // The validity date is the operation date with its time removed; an OperDate
                    // of 15:30 gives midnight of the same day.
                    po.ValidityDate = po.OperDate.Date;
                    po.Memo = "智能补货生成";
                    foreach (DataRow line in LinesOf(lines, sheetId))
                    {
                        PurchaseOrderEntry e = new PurchaseOrderEntry();
                        e.Sequence = sequence++;
                        e.ItemId = BaseUtil.VarToStr(line["ItemId"]).Trim();
                        e.Barcode = BaseUtil.VarToStr(line["Barcode"]).Trim();
                        e.PurchaseQty = BaseUtil.VarToFloat(line["PurchaseQty"]);
                        e.UnitFactor = LineFactor(line);
                        // ActualQty is in base units: 2 packs at factor 12 give 24.
                        e.ActualQty = e.PurchaseQty * e.UnitFactor;
                        e.SubAmt = LineAmount(line);
                        // Continuing the example (qty 2, price 5, factor 12, no unit barcode):
                        // SubAmt is 120, ActualQty is 24 and ActualPrice is 5. With flag "1",
                        // SubAmt is 10 and ActualPrice is 10/24. When ActualQty is 0, the raw
                        // PurchasePrice is used instead of dividing, which avoids a NaN or
                        // infinite price.
                        e.ActualPrice = e.ActualQty == 0 ? BaseUtil.VarToFloat(line["PurchasePrice"]) : e.SubAmt / e.ActualQty;
                        e.OriginalPrice = e.ActualPrice;
                        e.TaxRate = BaseUtil.VarToFloat(line["PurchaseTaxRate"]);
                        e.InTaxRate = e.TaxRate;
                        e.RetailPrice = BaseUtil.VarToFloat(line["RetailPrice"]);
                        po.Details.Add(e);
                    }
                    // The header and its Details are handed to Session.Insert together, after all
                    // lines are built.
                    Session.Insert(po);
                }
                else
                {
                    PreReturning py = new PreReturning();
                    py.Id = sheetId;
                    py.Type = "PY";
                    py.BranchId = BaseUtil.VarToStr(head["BranchId"]).Trim();
                    py.SupplierId = BaseUtil.VarToStr(head["SupplierId"]).Trim();
                    py.Amount = BaseUtil.VarToFloat(head["Amount"]);
                    py.OperId = BaseUtil.VarToStr(head["OperId"]);
                    py.OperDate = BaseUtil.VarToDate(head["OperDate"]);
                    py.OperBranchId = operBranchId;
                    py.Memo = "智能补货生成";
                    foreach (DataRow line in LinesOf(lines, sheetId))
                    {
                        PreReturningEntry e = new PreReturningEntry();
                        // Pre-return entries get SheetId set explicitly; PO entries above do not.
                        e.SheetId = sheetId;
                        e.Sequence = sequence++;
                        e.ItemId = BaseUtil.VarToStr(line["ItemId"]).Trim();
                        e.Barcode = BaseUtil.VarToStr(line["Barcode"]).Trim();
                        // The line's PurchaseQty column serves as the return quantity. Factor,
                        // amount and price come from the same helpers as for orders, but no
                        // original or retail price is set.
                        e.ReturnQty = BaseUtil.VarToFloat(line["PurchaseQty"]);
                        e.UnitFactor = LineFactor(line);
                        e.ActualQty = e.ReturnQty * e.UnitFactor;
                        e.SubAmt = LineAmount(line);
                        e.ActualPrice = e.ActualQty == 0 ? BaseUtil.VarToFloat(line["PurchasePrice"]) : e.SubAmt / e.ActualQty;
                        e.TaxRate = BaseUtil.VarToFloat(line["PurchaseTaxRate"]);
                        e.InTaxRate = e.TaxRate;
                        py.Details.Add(e);
                    }
                    Session.Insert(py);
                }
            }
        }

        /// <summary>
        /// 智能补货中供应商直送的部分生成供应商直通单(PZ): 表头每行一张, 明细带各自的收货机构。单据未审核。
        /// </summary>
        [Transaction]
        public virtual void SupplierDeliverySave(string sheetType, string operBranchId, DataTable headers, DataTable lines)
        {
            foreach (DataRow head in headers.Rows)
            {
                string sheetId = BaseUtil.VarToStr(head["SheetId"]).Trim();
                SupplierDelivery pz = new SupplierDelivery();
                pz.Id = sheetId;
                // The sheet type comes from the caller instead of being fixed. No branch is set on
                // the header; each line carries its own BranchId.
                pz.Type = sheetType;
                pz.SupplierId = BaseUtil.VarToStr(head["SupplierId"]).Trim();
                pz.Amount = BaseUtil.VarToFloat(head["Amount"]);
                pz.OperId = BaseUtil.VarToStr(head["OperId"]);
                pz.OperDate = BaseUtil.VarToDate(head["OperDate"]);
                pz.OperBranchId = operBranchId;
                pz.ValidityDate = pz.OperDate.Date;
                pz.Memo = "智能补货生成";
                int sequence = 1;
                foreach (DataRow line in LinesOf(lines, sheetId))
                {
                    SupplierDeliveryEntry e = new SupplierDeliveryEntry();
                    e.SheetId = sheetId;
                    e.Sequence = sequence++;
                    e.BranchId = BaseUtil.VarToStr(line["BranchId"]).Trim();
                    e.ItemId = BaseUtil.VarToStr(line["ItemId"]).Trim();
                    e.Barcode = BaseUtil.VarToStr(line["Barcode"]).Trim();
                    e.PurchaseQty = BaseUtil.VarToFloat(line["PurchaseQty"]);
                    e.UnitFactor = LineFactor(line);
                    e.ActualQty = e.PurchaseQty * e.UnitFactor;
                    e.SubAmt = LineAmount(line);
                    // Price is derived the same way as for orders: SubAmt ÷ ActualQty, or the raw
                    // PurchasePrice when ActualQty is 0.
                    e.ActualPrice = e.ActualQty == 0 ? BaseUtil.VarToFloat(line["PurchasePrice"]) : e.SubAmt / e.ActualQty;
                    e.TaxRate = BaseUtil.VarToFloat(line["PurchaseTaxRate"]);
                    pz.Details.Add(e);
                }
                Session.Insert(pz);
            }
        }
    }
}
