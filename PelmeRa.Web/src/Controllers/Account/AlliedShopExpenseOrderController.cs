/*
 * Serves the allied shop expense order sheet page by overriding the hooks of SheetPageController.
 * It turns list query fields into an SQL filter and fills defaults on new sheets. On save it
 * totals the detail amounts and assigns the sheet number. It validates sheets before they are
 * accepted and checks for an outside approval before approving. It also builds detail rows for an
 * expense id in a DataTable whose columns GetTable defines.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using LanteTec.Bll;
using LanteTec.Model;
using VellaVio;
using VellaVio.Web;
using ZalvoRa.Core;
using GalvaVio.Web;
using ElleRio;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Data;
using PelmeRa.Web.Controllers.Pick;

namespace PelmeRa.Web.Controllers.Account
{
    /// <summary>
    /// 联盟店家费用单
    /// </summary>
    public class AlliedShopExpenseOrderController : SheetPageController<AlliedShopExpenseOrder>
    {
        protected override string GetFuncId()
        {
            return "0911";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The filter starts as an always-true predicate so every condition the SqlUtil helpers
            // append by ref has something to join onto. A null obj leaves it matching every row.
            String sql = " 1=1 ";
            if (obj != null)
            {
                String operDateFrom = "", operDateTo = "";
                foreach (KeyValuePair<string, JToken> item in (JObject)obj)
                {
                    // Dates are only collected inside the loop and applied after it, because the
                    // range needs both ends.
                    if (item.Key == "OperDateFrom")
                    {
                        operDateFrom = item.Value.ToString();
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        operDateTo = item.Value.ToString();
                    }
                    else if (item.Key == "AlliedShopName")
                    {
                        // The *Name keys carry id values here and filter the matching Id columns,
                        // not the name columns.
                        SqlUtil.AndQSame(ref sql, "a.AlliedShopId", item.Value.VarToStr());
                    }
                    else if (item.Key == "BranchName")
                    {
                        SqlUtil.AndQSame(ref sql, "a.BranchId", item.Value.VarToStr());
                    }
                    else if (item.Key == "OperName")
                    {
                        SqlUtil.AndQSame(ref sql, "a.OperId", item.Value.VarToStr());
                    }
                    else if (item.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sql, "a.ApproveFlag", item.Value.VarToStr());
                    }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(item.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sql, "a." + item.Key, item.Value.VarToStr());
                    }
                }
                // A missing end falls back to a wide bound. For example, with neither date key the
                // range runs from 2000-01-01 to the date ten years after today, so the date
                // condition is always added once obj is not null.
                DateTime fromTime = string.IsNullOrEmpty(operDateFrom) ? "2000-01-01".VarToDate() : operDateFrom.VarToDate();
                DateTime toTime = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : operDateTo.VarToDate();
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", fromTime.ToString("yyyy-MM-dd"), toTime.ToString("yyyy-MM-dd"));
            }
            return sql;
        }

        protected override dynamic OnLoadListPage()
        {
            // The first list load shows the date range from the user's SheetQueryDaysBegin and
            // SheetQueryDaysEnd settings, returned under lowercase keys.
            string begin = this.user.SheetQueryDaysBegin;
            string end = this.user.SheetQueryDaysEnd;
            
            return new
            {
                operdatefrom = begin,
                operdateto = end
            };
        }

        protected override dynamic OnLoadPage(AlliedShopExpenseOrder entity)
        {
            // No SqlFilter is set on these params before the expense list for the page is fetched.
            EntityParams param = new EntityParams();
            return new
            {
                expenseList = ExpenseBiz.Proxy.ListByParams(param)
            };
        }

        protected override void OnNewEntity(AlliedShopExpenseOrder entity)
        {
            // The branch is taken from the user's encoded DefaultBranch only for a new sheet and
            // only when one is set; key and name are decoded from the same value.
            if (entity.IsNewEntity && !string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                entity.BranchId = Sess.User.DefaultBranch.DecodeKeyAsStr();
                entity.BranchName = Sess.User.DefaultBranch.DecodeName();
            }
            // Unlike the branch, these fields are set every time this hook runs, whether or not
            // the entity is new.
            entity.PayDate = DateTime.Today;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.RPFlag = 1;
        }

        protected override void OnLoadEntity(AlliedShopExpenseOrder entity)
        {
        }

        protected override void OnSaveEntity(AlliedShopExpenseOrder entity)
        {
            // SheetAmt is always recomputed from the details, so any submitted total is replaced.
            // For example, entries of 30.5 and 12 give 42.5, and an empty detail list gives 0.
            Double dTotalSheetAmt = 0;
            foreach (AlliedShopExpenseOrderEntry entry in entity.Details)
            {
                dTotalSheetAmt += entry.ExpenseAmt;
            }
            entity.SheetAmt = dTotalSheetAmt;
            // The sheet number with prefix "AF" and the type are assigned only on the first save,
            // so saved sheets keep their id.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("AF", entity.BranchId);
                entity.Type = "AF";
            }
        }

        protected override ObjResult OnValidate(AlliedShopExpenseOrder entity)
        {
            // Status 0 with a message means rejection; checks run in order and the first failure
            // returns.
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = ""
            };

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

            // Formatting and re-parsing drops the time of day, so a pay date of today passes and
            // only earlier days are rejected.
            if (entity.PayDate.ToString("yyyy-MM-dd").VarToDate() < DateTime.Today)
            {
                result.Msg = "付款日期不能小于当天！";
                return result;
            }

            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }

            foreach (var entry in entity.Details)
            {
                // An expense id is accepted only if the lookup returns the same id as a string;
                // the first mismatch names the offending code.
                if (entry.ExpenseId.VarToStr() != SupExpenseOrderBiz.Proxy.getIdBy_Expence(entry.ExpenseId))
                {
                    result.Msg = "不存在费用编码[" + entry.ExpenseId.VarToStr() + "]的费用信息。";
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult
            {
                Status = 0,
                Msg = ""
            };

            //验证该单是否被联盟原店家审核
            if (AlliedShopExpenseOrderBiz.Proxy.Allied_Approve(id) == "1")
            {
                result.Msg = "单据在其它地方被审核，不允许重复审核。";
                return result;
            }
            // Errors thrown by Approve become the returned message with Status still 0 instead of
            // propagating.
            try
            {
                AlliedShopExpenseOrderBiz.Proxy.Approve(id, true, Sess.User.ID);
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
                return result;
            }

            result.Status = 1;
            return result;
        }

        protected override dynamic GetPickData(dynamic obj)
        {
            // Pick data comes from ExpensePickController's list, given the same query object.
            PagedList pagedList = new ExpensePickController().GetListData(obj);
            return pagedList;
        }
        #region 查询子表
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The sheet id comes from queryParam, while the sheet type and branch values come from
            // param.
            String id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            dt = GetItemBySheetType(dt, sheetType, id, param);

            return dt;
        }
        /// <summary>
        /// 获取实体类型
        /// </summary>
        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, String id, dynamic param)
        {

            string DCBranchId = param.DCBranchId;
            String BranchId = param.BranchId;
            String EnquiryTemplateId = param.EnquiryTemplateId;
            DataRow row = dt.NewRow();
            EntityParams entityParams = new EntityParams();
            // Single quotes in the id are doubled before it is placed in the quoted filter, so the
            // filter matches expenses with exactly this id.
            entityParams.SqlFilter = "a.Id = '" + (id ?? "").Replace("'", "''") + "'";
            List<Expense> expenseList = ExpenseBiz.Proxy.ListByParams(entityParams);
            for (int i = 0; i < expenseList.Count; i++)
            {
                // Expenses whose id already has a live row in the table are not added again.
                if (!IsExistProduct(dt, expenseList[i].Id))
                {
                    row["ExpenseId"] = expenseList[i].Id;
                    row["ExpenseName"] = expenseList[i].Name;
                    row["Memo"] = expenseList[i].Memo;
                    // New rows are marked with RPFlag "0" and the display name 应收.
                    row["RPFlag"] = "0";
                    row["RPFlagName"] = "应收";
                    dt.Rows.Add(row);
                }
            }

            return dt;
        }
        private bool IsExistProduct(DataTable dt, String ExpenseId)
        {
            bool result = false;
            // A null or empty table returns false without scanning.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Deleted rows are skipped because reading their values would throw.
                    if (dr.RowState != DataRowState.Deleted && dr["ExpenseId"].ToString() == ExpenseId)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        #endregion
        protected DataTable GetTable()
        {
            // 创建datatable
            DataTable dt = new DataTable
            {
                Columns = { "FlowId", "ExpenseId", "ExpenseName", "RPFlag", "RPFlagName", "Memo" }
            };
            return dt;
        }
    }
}
