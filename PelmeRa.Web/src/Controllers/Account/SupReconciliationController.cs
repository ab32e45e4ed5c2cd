/*
 * Backs a supplier reconciliation sheet page for the current session user. OnSqlFilter turns the
 * posted query fields into a SQL condition fragment; it always restricts results to PI, RO and PM
 * sheets, excludes sell way 'B', and may restrict to the operator's granted suppliers.
 * OnLoadListPage supplies the default query date range. ExecCheckAccount reloads the selected
 * sheets' stored status and rejects the whole batch if any sheet is reversed, reconciled or paid.
 * Otherwise it approves each sheet's existing supplier statement, or builds a new SD statement
 * with entries copied from the source sheet's lines and then approves that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Account
{
    public class SupReconciliationController : SheetPageController<SupSheetStatus>
    {
       
        /// <summary>
        /// Fixed function identifier handed to the base page controller.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0905";
        }

        /// <summary>
        /// Keeps the base permissions and only clears CanInsert; every other flag passes through
        /// unchanged.
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            var p = base.GetLoadPower();
            p.CanInsert = false;
            return p;
        }

        /// <summary>
        /// The fragment starts as " 1=1 " so that clauses appended with a leading " and" stay valid
        /// even when no earlier condition was added. When obj is null, only the operator, sheet
        /// type and sell way conditions apply.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                string dFrom = obj.OperDateFrom;
                string dTo = obj.OperDateTo;
                string kindId = obj.SupSheetId;
                string sheetId = obj.SheetId;
                string branchId = obj.BranchName;               
                string supplierId = obj.SupplierName;
                string status = obj.Status;
                var selectedRows = obj.SelectRows;
                // An empty start falls back to the fixed early date and an empty end to ten years
                // from today, so a one-sided range still bounds both ends.
                DateTime d1 = string.IsNullOrEmpty(dFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(dFrom);
                DateTime d2 = string.IsNullOrEmpty(dTo) ? System.DateTime.Today.AddYears(10) : BaseUtil.VarToDate(dTo);
                // Both bounds are passed as yyyy-MM-dd strings against ApproveDate, so any time
                // part of the inputs is dropped.
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.ApproveDate", d1.ToString("yyyy-MM-dd"), d2.ToString("yyyy-MM-dd"));
                SqlUtil.AndQDoubleLike(ref sqlFilter, "c.Id", BaseUtil.VarToStr(kindId));
                SqlUtil.AndQDoubleLike(ref sqlFilter, "a.SheetId", BaseUtil.VarToStr(sheetId));
                // BranchName and SupplierName are matched for equality against the id columns,
                // while SupSheetId and SheetId use the like-style helper.
                SqlUtil.AndQSame(ref sqlFilter, "a.BranchId", branchId);
                SqlUtil.AndQSame(ref sqlFilter, "a.SupplierId", BaseUtil.VarToStr(supplierId));
                // "0" matches reconciliation flag 0 or 2, "1" matches flag 1, "2" matches pay
                // status 0 or 1, and "3" matches pay status 2. Any other value, including null,
                // adds no status condition.
                switch (status)
                {
                    case "0": //未对账
                        SqlUtil.AndIn(ref sqlFilter, "a.ReconciliationFlag", new object[] { "0", "2" });
                        break;
                    case "1": //已对账
                        SqlUtil.AndQSame(ref sqlFilter, "a.ReconciliationFlag", "1");
                        break;
                    case "2": //未结款
                        SqlUtil.AndIn(ref sqlFilter, "a.PayStatus", new object[] { "0", "1" });
                        break;
                    case "3": //已结款
                        SqlUtil.AndQSame(ref sqlFilter, "a.PayStatus", "2");
                        break;
                }
                // SelectRows must be a JSON array for this cast. Each id has its single quotes
                // doubled, so O'B becomes 'O''B'. The ids are joined with commas, and TrimEnd
                // drops the final comma.
                if (selectedRows != null && ((JArray)selectedRows).Any())
                {
                    var sbids = new StringBuilder();
                    foreach (var o in (JArray)selectedRows)
                    {
                        sbids.AppendFormat("'{0}',", o.ToString().Replace("'", "''"));
                    }

                    sqlFilter += string.Format(" and a.SheetId in({0})", sbids.ToString().TrimEnd(new[] { ',' }));
                }
            }
            // The operator is reloaded on every call. When GrantSupplierFlag is false, sheets are
            // limited to suppliers listed for this operator in OperatorSupplierGrant.
            Operator currentOperator = OperatorBiz.Proxy.Load(Sess.User.ID);

            if (!currentOperator.GrantSupplierFlag && !currentOperator.GrantSupplierFlag)
            {
                sqlFilter = sqlFilter + " and a.SupplierId  in (" + "   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant " + " LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id " + " WHERE OperId='" + Sess.User.ID + "' and GrantSupplierFlag<>'1' " + ") ";
            }
            // These two conditions are added whether or not any query fields were posted.
            SqlUtil.AndIn(ref sqlFilter, "a.SheetType", new object[] { "PI", "RO" ,"PM"});
            sqlFilter += " and d.sellway<>'B' ";

            return  sqlFilter;
        }

        /// <summary>
        /// Default date range taken from the user's sheet query settings, returned under the short
        /// keys A and B for the page.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string fromDate = this.user.SheetQueryDaysBegin;
            string toDate = this.user.SheetQueryDaysEnd;
            return new
            {
                A = fromDate,
                B = toDate
            };
        }

       /// <summary>
       /// The posted list only supplies sheet ids: null ids become empty strings and quotes are
       /// doubled. The status rows are then reloaded through SupSheetStatusBiz, so every check and
       /// write below uses stored values rather than posted ones.
       /// </summary>
       [System.Web.Http.AcceptVerbs(new string[] { "Post" })]
        public ObjResult ExecCheckAccount(List<SupSheetStatus> entitylist)
        {
            ObjResult r = new ObjResult();
            r.Status = 0;

            string memo = "";
           
            string sqlIdsWhere = "a.SheetId in (" + string.Join(",", from t in entitylist select "'" + (t.SheetId ?? "").Replace("'", "''") + "'") + ")";
            EntityParams tmpParams = new EntityParams();
            tmpParams.SqlFilter = sqlIdsWhere;
            var flags = SupSheetStatusBiz.Proxy.ListByParams(tmpParams);
            var sbMemo = new StringBuilder();
            // Each sheet contributes at most one message, checked in this order: reversal marker
            // in Memo, reconciliation flag 1, pay status 2. Messages are separated with <br> for
            // display.
            foreach (var af in flags)
            {
                if (af.Memo.Contains("红冲"))
                {
                    sbMemo.AppendFormat("{0}是红冲单或已被红冲，不能对账<br>", af.SheetId);
                }
                else if (af.ReconciliationFlag == "1")
                {
                    sbMemo.AppendFormat("{0}已对账，不能对账<br>", af.SheetId);
                }
                else if (af.PayStatus == "2")
                {
                    sbMemo.AppendFormat("{0}已结算，不能对账<br>", af.SheetId);
                }
            }
            // A single failing sheet stops the whole batch before any statement is written. Status
            // stays 0 and Msg carries all collected reasons.
            if (sbMemo.Length > 0)
            {
                r.Status = 0;
                r.Msg = sbMemo.ToString();
                return r;
            }

            // A sheet that already has a SupSheetId only gets that statement approved. Any other
            // sheet gets a new SD statement built from its own lines.
            foreach (var ent in flags)
            {
                if (!string.IsNullOrEmpty(ent.SupSheetId))
                {
                    SupStatementBiz.Proxy.Approve(ent.SupSheetId, true, Sess.User.ID);
                }
                else
                {
                    // The number comes from the SD series for the sheet's branch. Amounts use the
                    // absolute value, so a sheet amount of -120.00 is stored as 120.00. BalanceAmt
                    // is 0 because the supplier and voucher amounts are equal.
                    var sheetId = MiscBiz.Proxy.GetSheetNo("SD", ent.BranchId);
                    var m = new SupStatement
                    {
                        Id = sheetId,
                        SheetType = "SD",
                        SupplierId = ent.SupplierId,
                        VoucherId = ent.SheetId,
                        BranchId = ent.BranchId,
                        SupplierAmt = Math.Abs(ent.SheetAmt),
                        VoucherAmt = Math.Abs(ent.SheetAmt),
                        BalanceAmt = 0,
                        OperId = Sess.User.ID,
                        OperDate = DateTime.Now,
                        OperBranchId = Sess.User.OperBranchId,
                        Memo = "对账时系统自动产生"
                    };
                    SupStatementBiz.Proxy.Insert(m);

                    // Sequence restarts at 0 for each statement. Supplier and system values both
                    // come from the same receiving line, so BalanceQty and BalancePrice are 0.
                    // SystemAmt is rounded to two places through a string round trip: qty 3 at
                    // price 0.333 gives "1.00". SupplierAmt is the line's SubAmt as stored, not
                    // recomputed.
                    if (ent.SheetType == "PI") //采购单
                    {
                        int Sequence = 0;
                        foreach (ReceivingNoteEntry noteitem in ReceivingNoteEntryBiz.Proxy.ListBySheetId(ent.SheetId))
                        {
                            var s = new SupStatementEntry();
                            s.SheetId = sheetId;
                            s.Sequence = Sequence++;
                            s.ItemId = noteitem.ItemId;
                            s.SupplierQty = noteitem.ActualQty;
                            s.SupplierPrice = noteitem.ActualPrice;
                            s.SupplierAmt = noteitem.SubAmt;
                            s.SystemQty = noteitem.ActualQty;
                            s.SystemPrice = noteitem.ActualPrice;
                            s.SystemAmt =
                                BaseUtil.VarToFloat(
                                    (BaseUtil.VarToFloat(s.SystemQty)*BaseUtil.VarToFloat(s.SystemPrice)).ToString("f2")) ;
                            s.BalanceQty = BaseUtil.VarToFloat(s.SystemQty) - BaseUtil.VarToFloat(s.SupplierQty);
                            s.BalancePrice = BaseUtil.VarToFloat(s.SystemPrice) - BaseUtil.VarToFloat(s.SupplierPrice);
                            // BalanceAmt uses unrounded products on both sides, so with identical
                            // supplier and system values it comes out as 0 even when SystemAmt was
                            // rounded.
                            s.BalanceAmt = (BaseUtil.VarToFloat(s.SystemQty)*BaseUtil.VarToFloat(s.SystemPrice)) -
                                           (BaseUtil.VarToFloat(s.SupplierQty)*BaseUtil.VarToFloat(s.SupplierPrice));
                            s.ActualQty = s.SystemQty;
                            s.ActualPrice = s.SystemPrice;
                            s.ActualAmt = s.SystemAmt;
                            SupStatementEntryBiz.Proxy.Insert(s);
                        }
                    }
                        //'RO':退货单
                    else if (ent.SheetType == "RO")
                    {
                        int Sequence = 0;
                        foreach (ReturningEntry noteitem in ReturningEntryBiz.Proxy.ListBySheetId(ent.SheetId))
                        {
                            var s = new SupStatementEntry();
                            s.SheetId = sheetId;
                            s.Sequence = Sequence++;
                            s.ItemId = noteitem.ItemId;
                            s.SupplierQty = noteitem.ActualQty;
                            s.SupplierPrice = noteitem.ActualPrice;
                            s.SupplierAmt = noteitem.SubAmt;
                            s.SystemQty = noteitem.ActualQty;
                            s.SystemPrice = noteitem.ActualPrice;
                            s.SystemAmt =
                                BaseUtil.VarToFloat(
                                    (BaseUtil.VarToFloat(s.SystemQty)*BaseUtil.VarToFloat(s.SystemPrice)).ToString("f2")) ;
                            s.BalanceQty = BaseUtil.VarToFloat(s.SystemQty) - BaseUtil.VarToFloat(s.SupplierQty);
                            s.BalancePrice = BaseUtil.VarToFloat(s.SystemPrice) - BaseUtil.VarToFloat(s.SupplierPrice);
                            s.BalanceAmt = (BaseUtil.VarToFloat(s.SystemQty)*BaseUtil.VarToFloat(s.SystemPrice)) -
                                           (BaseUtil.VarToFloat(s.SupplierQty)*BaseUtil.VarToFloat(s.SupplierPrice));
                            s.ActualQty = s.SystemQty;
                            s.ActualPrice = s.SystemPrice;
                            s.ActualAmt = s.SystemAmt;
                            SupStatementEntryBiz.Proxy.Insert(s);
                        }
                    }
                        //'PM':促销单
                    else if (ent.SheetType == "PM")
                    {
                        int Sequence = 0;
                        foreach (PromotionMarginEntry noteitem in PromotionMarginEntryBiz.Proxy.ListBySheetId(ent.SheetId))
                        {
                            var s = new SupStatementEntry();
                            s.SheetId = sheetId;
                            s.Sequence = Sequence++;
                            s.ItemId = noteitem.ItemId;
                            s.SupplierQty = noteitem.ActualQty;
                            // Promotion lines take the unit price as SubAmt / qty, so SystemAmt
                            // matches SubAmt after rounding: qty 2 and SubAmt 15.50 give 7.75.
                            s.SupplierPrice = BaseUtil.VarToFloat(noteitem.ActualQty) == 0
                                ? BaseUtil.VarToFloat(noteitem.SubAmt)
                                : BaseUtil.VarToFloat(noteitem.SubAmt) / BaseUtil.VarToFloat(noteitem.ActualQty);
                            s.SupplierAmt = noteitem.SubAmt;
                            s.SystemQty = noteitem.ActualQty;
                            s.SystemPrice = s.SupplierPrice;
                            s.SystemAmt =
                                BaseUtil.VarToFloat(
                                    (BaseUtil.VarToFloat(s.SystemQty)*BaseUtil.VarToFloat(s.SystemPrice)).ToString("f2"));
                            s.BalanceQty = BaseUtil.VarToFloat(s.SystemQty) - BaseUtil.VarToFloat(s.SupplierQty);
                            s.BalancePrice = BaseUtil.VarToFloat(s.SystemPrice) - BaseUtil.VarToFloat(s.SupplierPrice);
                            s.BalanceAmt = (BaseUtil.VarToFloat(s.SystemQty)*BaseUtil.VarToFloat(s.SystemPrice)) -
                                           (BaseUtil.VarToFloat(s.SupplierQty)*BaseUtil.VarToFloat(s.SupplierPrice));
                            s.ActualQty = s.SystemQty;
                            s.ActualPrice = s.SystemPrice;
                            s.ActualAmt = s.SystemAmt;
                            SupStatementEntryBiz.Proxy.Insert(s);
                        }
                    }
                    //更新对账标志
                    SupStatementBiz.Proxy.Approve(sheetId, true, Sess.User.ID);
                }
            }
            // Writes a log entry under the reconciliation title. Status 1 tells the caller the
            // batch went through.
            Share.Log("供应商对账",memo);
            r.Status = 1;
            return r;
        }

    }
}
