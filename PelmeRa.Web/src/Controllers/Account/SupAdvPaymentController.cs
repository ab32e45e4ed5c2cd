/*
 * Backs the list and edit pages for supplier advance-payment sheets by overriding hooks of the
 * sheet page base controller. The list page gets default date bounds from the user's settings and
 * turns query fields into a SQL filter on alias "a". Editing fills defaults on new sheets, names
 * each detail line's payment way on load, and offers only payment ways flagged '1' to the page.
 * Saving totals the detail amounts and, for a new sheet, draws an "SY" sheet number for its
 * branch, after validation has checked lengths, pay date and details. Approval goes through
 * SupAdvPaymentBiz with the current user.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.Retail;
using PelmeRa.Bll.Account;
using ZalvoRa.Core;
using GalvaVio.Web;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Account
{
    public class SupAdvPaymentController : PelmeRa.Web.Controllers.Page.SheetPageController<PelmeRa.Model.SupAdvPayment>
    {
        protected override string GetFuncId()
        {
            return "0904";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Starts with an always-true term so every later condition can be appended with AND; a
            // null query returns just this, with no date range.
            String sqlFilter = " 1 = 1 ";
            if (obj != null)
            {
                String operDatebegin = "";
                String operDateEnd = "";
                foreach (var item in (JObject)obj)
                {
                    if (item.Key == "OperDateFrom")
                    {
                        operDatebegin = item.Value.ToString();
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        operDateEnd = item.Value.ToString();
                    }
                    else if (item.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + "Id", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "BranchName")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.BranchId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "SupplierName")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.SupplierId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "OperName")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(item.Value));
                    }
                    else if (Regex.IsMatch(item.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                    }
                }
                // Missing bounds fall back to 2000-01-01 and to ten years after today, so every
                // non-null query gets a date condition; only the date part of each bound is passed
                // on.
                var OperDateFrom = (String.IsNullOrEmpty(operDatebegin)) ? (BaseUtil.VarToDate("2000-01-01")) : (BaseUtil.VarToDate(operDatebegin));
                var OperDateTo = (String.IsNullOrEmpty(operDateEnd)) ? (DateTime.Today.AddYears(10)) : (BaseUtil.VarToDate(operDateEnd));
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", OperDateFrom.ToString("yyyy-MM-dd"), OperDateTo.ToString("yyyy-MM-dd"));
            }
            return sqlFilter;
        }

        protected override Object OnLoadListPage()
        {
            String operDateFrom = user.SheetQueryDaysBegin;
            String operDateTo = user.SheetQueryDaysEnd;
            return new
            {
                operDateFrom = operDateFrom,
                operDateTo = operDateTo
            };
        }

        protected override Object OnLoadPage(PelmeRa.Model.SupAdvPayment entity)
        {
            EntityParams sqlP = new EntityParams();
            // Only payment ways with Flag '1' are offered for new choices, whereas OnLoadEntity
            // looks up all of them so that saved lines keep their names.
            sqlP.SqlFilter = " a.Flag = '1'";
            return new
            {
                payments = PaymentBiz.Proxy.ListByParams(sqlP)
            };
        }

        protected override void OnNewEntity(PelmeRa.Model.SupAdvPayment entity)
        {
            // Branch defaults are filled only on a new sheet and only when the user has a default
            // branch; the operator, the dates and RPFlag below are overwritten on every call.
            if (entity.IsNewEntity)
            {
                if (!String.IsNullOrEmpty(Sess.User.DefaultBranch))
                {
                    entity.BranchId = Sess.User.DefaultBranch.DecodeKeyAsStr();
                    entity.BranchName = StrUtil.DecodeName(Sess.User.DefaultBranch);
                }
            }
            entity.PayDate = DateTime.Today;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.RPFlag = -1;
        }

        protected override void OnLoadEntity(PelmeRa.Model.SupAdvPayment entity)
        {
            //添加付款方式
            List<PelmeRa.Model.Payment> lstpayment = PaymentBiz.Proxy.ListByParams(new EntityParams());
            foreach (SupAdvPaymentEntry item in entity.Details)
            {
                // Lines whose PayWay matches no payment keep their existing PayWayName.
                PelmeRa.Model.Payment tmpPayment = lstpayment.Find(i => i.Id == item.PayWay);
                if (tmpPayment != null)
                {
                    item.PayWayName = tmpPayment.Name;
                }
            }
        }

        protected override void OnSaveEntity(PelmeRa.Model.SupAdvPayment entity)
        {
            // The header amount is always recomputed from the lines, e.g. lines of 100.5 and 50
            // give a SheetAmt of 150.5; an empty list gives 0.
            Double sheetAmt = 0;
            foreach (SupAdvPaymentEntry item in entity.Details)
            {
                sheetAmt += item.PayAmt;
            }
            entity.SheetAmt = sheetAmt;
            entity.RPFlag = -1;
            if (entity.IsNewEntity)
            {
                // The sheet number is requested only for a new sheet, and BranchId must already be
                // set because it is passed along with the "SY" prefix.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("SY", entity.BranchId);
                entity.Type = "SY";
            }
        }

        protected override ObjResult OnValidate(SupAdvPayment entity)
        {
            // Status 0 with a message marks failure; the checks run in order and only the first
            // failure is reported.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return result;
            }
            if (!WebUI.LenValidate(entity.VoucherId, 16))
            {
                result.Msg = "业务单号不能超过16位字符（8个汉字）！";
                return result;
            }
            // Formatting to a date string and parsing it back drops the time of day, so any time
            // on today still passes.
            DateTime payDate = BaseUtil.VarToDate(entity.PayDate.ToString("yyyy-MM-dd"));
            if (payDate > DateTime.Today)
            {
                result.Msg = "付款日期不能大于当天！";
                return result;
            }
            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }
            result.Status = 1;
            return result;
        }

        protected override ObjResult OnApprove(String id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            // Status is set to 1 once Approve returns; nothing else from the call is checked.
            SupAdvPaymentBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }
    }
}
