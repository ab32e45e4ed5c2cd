/*
 * Serves the supplier expense sheet by overriding the hooks of SheetPageController. It turns query
 * criteria into a SQL filter and stamps defaults on new sheets. On save it totals the detail
 * amounts and gives a new sheet its "SF" number. It checks a sheet before accepting it and
 * approves it through SupExpenseOrderBiz, refusing one already approved. For a picked expense it
 * builds a detail row in a small untyped DataTable shaped by GetTable.
 */
using VellaVio.Web;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
	/// 供应商费用单
	/// </summary>
	public class SupExpenseOrderController : SheetPageController<SupExpenseOrder>
    {
        protected override string GetFuncId()
        {
            return "0903";
        }
        protected override string OnSqlFilter(object obj)
        {
            // With null criteria the filter stays " 1=1 " and no date range is added; otherwise
            // every branch below appends to this same string by reference.
            string sqlFilter = " 1=1 ";

            if (obj != null)
            {
                string OperDateFrom = "";
                string OperDateTo = "";

                StringBuilder sb = new StringBuilder();

                JObject jobj = (JObject)obj;
                // Keys matching none of the branches and failing the identifier pattern are
                // ignored.
                foreach (KeyValuePair<String, JToken> jp in jobj)
                {
                    if (jp.Key == "OperDateFrom")
                    {
                        OperDateFrom = jp.Value.ToString();
                    }
                    else if (jp.Key == "OperDateTo")
                    {
                        OperDateTo = jp.Value.ToString();
                    }
                    else if (jp.Key == "SupplierId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.SupplierId", jp.Value.VarToStr());
                    }
                    else if (jp.Key == "BranchId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.BranchId", jp.Value.VarToStr());
                    }
                    else if (jp.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.OperId", jp.Value.VarToStr());
                    }
                    else if (jp.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", jp.Value.VarToStr());
                    }
                    else if (Regex.IsMatch(jp.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + jp.Key, jp.Value.VarToStr());
                    }

                }

                // A missing lower bound falls back to a fixed early date and a missing upper bound
                // to ten years past today, so giving only one end still produces a closed range.
                DateTime dateFrom = string.IsNullOrEmpty(OperDateFrom) ? "2000-01-01".VarToDate()
                    : OperDateFrom.VarToDate();
                DateTime dateTo = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10)
                    : OperDateTo.VarToDate();

                // Both bounds are cut to yyyy-MM-dd, dropping any time of day before the range is
                // added on a.operDate.
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
            }


            return sqlFilter;
        }

        protected override object OnLoadListPage()
        {
            // The list page gets the user's default query window so the client can prefill its
            // date range.
            string beginTime = user.SheetQueryDaysBegin;
            string endTime = user.SheetQueryDaysEnd;

            return new
            {
                BeginTime = beginTime,
                EndTime = endTime,
            };
        }

        protected override object OnLoadPage(SupExpenseOrder entity)
        {


            // The parameters carry no filter, and the resulting expense list is handed to the page
            // for choosing expense items.
            EntityParams eps = new EntityParams();

            return new
            {
                Expense = ExpenseBiz.Proxy.ListByParams(eps)
            };
        }

        protected override void OnNewEntity(SupExpenseOrder entity)
        {
            // Key and name both come from the same DefaultBranch value, and are applied only to
            // new sheets when that value is non-empty.
            if (entity.IsNewEntity && !string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                entity.BranchId = Sess.User.DefaultBranch.DecodeKeyAsStr();
                entity.BranchName = Sess.User.DefaultBranch.DecodeName();
            }

            // These fields are set on every call, whatever IsNewEntity is.
            entity.PayDate = DateTime.Today;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            // The sheet itself gets -1, while detail rows from GetItemBySheetType carry "1".
            entity.RPFlag = -1;
        }

        protected override void OnLoadEntity(SupExpenseOrder entity)
        {

        }

        protected override void OnSaveEntity(SupExpenseOrder entity)
        {

            // The total is rebuilt from the details on every save, so a client-sent SheetAmt is
            // overwritten; details of 30.5 and 19.5 give 50.
            double sheetAmt = 0;

            foreach (SupExpenseOrderEntry ent in entity.Details)
            {

                sheetAmt = sheetAmt + ent.ExpenseAmt;

            }

            entity.SheetAmt = sheetAmt;

            // Only a new sheet draws a number, from the "SF" sequence for its branch, so an
            // existing sheet keeps its Id.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("SF", entity.BranchId);
                entity.Type = "SF";

            }
        }

        protected override ObjResult OnValidate(SupExpenseOrder entity)
        {

            // Status 0 marks failure; each check returns at the first problem with its message.
            ObjResult res = new ObjResult()
            {
                Status = 0,
                Msg = "",

            };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                res.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return res;
            }

            if (!WebUI.LenValidate(entity.VoucherId, 16))
            {
                res.Msg = "业务单号不能超过16位字符（8个汉字）！";
                return res;
            }
            // PayDate is reduced to its date part first, so any time on today passes and only
            // earlier days fail.
            if (entity.PayDate.ToString("yyyy-MM-dd").VarToDate() < DateTime.Today)
            {
                res.Msg = "付款日期不能小于当天！";
                return res;
            }
            if (entity.Details.Count == 0)
            {
                res.Msg = "单据明细不能为空！";
                return res;
            }


            foreach (SupExpenseOrderEntry item in entity.Details)
            {

                // The stringified code must equal what the lookup returns for it; any mismatch,
                // including a code that is not found, rejects the whole sheet.
                if (item.ExpenseId.VarToStr() != SupExpenseOrderBiz.Proxy.getIdBy_Expence(item.ExpenseId))
                {
                    res.Msg = "不存在费用编码[" + item.ExpenseId.VarToStr() + "]的费用信息。";
                    return res;
                }


            }

            // Success is reported only after every check has passed.
            res.Status = 1;
            return res;

        }


        protected override object GetPickData(object obj)
        {
            // Pick data comes from a new ExpensePickController given the same query object.
            return new ExpensePickController().GetListData(obj);
        }

        protected override object OnGetDataById(object queryParam, object param)
        {
            string id = ((dynamic)queryParam).Id;
            string sheetType = ((dynamic)param).SheetType;
            // Rows are built into a fresh table with the GetTable columns.
            DataTable dt = GetTable();
            dt = GetItemBySheetType(dt, sheetType, id, param);

            return dt;
        }

        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            string branchId = param.BranchId;
            string dcBranchId = param.DCBranchId;
            string priceTplId = param.EnquiryTemplateId;
            DataRow row = dt.NewRow();

            EntityParams ep = new EntityParams();
            // A null id becomes an empty string and single quotes are doubled, so O'B is matched
            // as 'O''B' in the filter.
            ep.SqlFilter = "a.Id = '" + (id ?? "").Replace("'", "''") + "'";
            List<Expense> ls = ExpenseBiz.Proxy.ListByParams(ep);

            for (int j = 0; j < ls.Count; j++)
            {
                if (IsExistProduct(dt, ls[j].Id) == false)
                {
                    row["ExpenseId"] = ls[j].Id;
                    row["ExpenseName"] = ls[j].Name;
                    row["Memo"] = ls[j].Memo;
                    // Picked rows are always marked payable, with value "1" and the display text
                    // that goes with it.
                    row["RPFlag"] = "1";
                    row["RPFlagName"] = "应付";
                    dt.Rows.Add(row);

                }
            }

            return dt;
        }

        private bool IsExistProduct(DataTable dt, string ExpenseId)
        {
            bool isExist = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Deleted rows are skipped because reading their values throws.
                    if (dr.RowState != DataRowState.Deleted && dr["ExpenseId"].ToString() == ExpenseId)
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            return isExist;
        }

        protected DataTable GetTable()
        {
            DataTable dt = new DataTable();
            // Columns are added by name only, so each one holds strings.
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ExpenseId");
            dt.Columns.Add("ExpenseName");
            dt.Columns.Add("RPFlag");
            dt.Columns.Add("RPFlagName");
            dt.Columns.Add("Memo");
            return dt;

        }
        protected override ObjResult OnApprove(string id)
        {

            ObjResult res = new ObjResult();
            res.Status = 0;
            res.Msg = "";

            // A result of "1" is taken to mean the sheet is already approved, and the sheet is
            // refused before Approve runs.
            if (SupExpenseOrderBiz.Proxy.Sup_Approve(id) == "1")
            {
                res.Msg = "单据在其它地方被审核，不允许重复审核。";
                return res;
            }

            try
            {


                // The approver's ID is passed along; any exception is turned into the returned
                // message with Status left at 0.
                SupExpenseOrderBiz.Proxy.Approve(id, true, Sess.User.ID);


            }
            catch (Exception ex)
            {
                res.Msg = ex.Message;
                return res;
            }

            res.Status = 1;
            return res;

        }
    }
}
