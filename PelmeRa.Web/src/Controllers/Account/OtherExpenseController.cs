/*
 * Serves the expense-sheet pages by overriding the hooks of SheetPageController for OtherExpense.
 * For list paging it turns a JSON filter object into a SQL where-clause. New sheets get default
 * branch and operator fields, and saving recomputes the total and assigns a sheet number.
 * Validation and approval return an ObjResult whose Status is 1 on success and 0 with a message
 * otherwise. Detail rows are built from dictionary entries of the NonBusinessItem type, with
 * duplicates filtered out.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Web.Models;
using BelneFen;

using LanteTec.Model;
using LanteTec.Bll;
using ZalvoRa.Core;
using GalvaVio.Web;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll;
using System.Transactions;
using PelmeRa.Web.Controllers.Page;
using System.Data;
using PelmeRa.Model.Sales;
using PelmeRa.Web.Controllers;

namespace PelmeRa.Web.Controllers.Account
{
    public class OtherExpenseController : SheetPageController<OtherExpense>
    {
        #region 其它费用管理
        protected override string GetFuncId()
        {
            return "0915";
        }
        #endregion

        #region 实现加载分页的相关抽象函数
        /// <summary>
        /// The result starts as " 1=1 " so each SqlUtil helper can append further conditions; a
        /// null obj returns only that. Example: {"BranchId":"01"} gives an equality on a.BranchId
        /// plus an a.operDate range from 2000-01-01 to ten years after today.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string result = " 1=1 ";
            if (obj != null)
            {
                string operDateFrom = "";
                string operDateTo = "";
                // The two date keys are only collected here and applied after the loop, so their
                // order in the JSON does not matter.
                foreach (KeyValuePair<string, JToken> keyById in (JObject)obj)
                {
                    if (keyById.Key == "OperDateFrom")
                        operDateFrom = keyById.Value + "";
                    else if (keyById.Key == "OperDateTo")
                        operDateTo = keyById.Value + "";
                    else if (keyById.Key == "BranchId")
                        SqlUtil.AndQSame(ref result, "a.BranchId", BaseUtil.VarToStr(keyById.Value));
                    else if (keyById.Key == "OperId")
                        SqlUtil.AndQSame(ref result, "a.OperId", BaseUtil.VarToStr(keyById.Value));
                    else if (keyById.Key == "ApproveFlag")
                        SqlUtil.AndQSame(ref result, "a.ApproveFlag", BaseUtil.VarToStr(keyById.Value));
                    else if (IsColumnName(keyById.Key))
                        SqlUtil.AndQDoubleLike(ref result, "a." + keyById.Key, BaseUtil.VarToStr(keyById.Value));
                }
                // A missing start date falls back to 2000-01-01 and a missing end to today plus
                // ten years, so a non-null filter always carries a date range.
                DateTime dateFromDate = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                DateTime dateToDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
                SqlUtil.AndQSmallDate(ref result, "a.operDate", dateFromDate.ToString("yyyy-MM-dd"), dateToDate.ToString("yyyy-MM-dd"));
            }
            return result;
        }

        /// <summary>
        /// Returns true only for a non-empty name that does not start with a digit and holds only
        /// letters, digits or '_'. For example "Memo" passes, while "1x" and "a.b" fail.
        /// char.IsLetterOrDigit also accepts non-ASCII letters.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (string.IsNullOrEmpty(name) || char.IsDigit(name[0]))
                return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return false;
            }
            return true;
        }

        protected override object OnLoadListPage()
        {
            // The list page's initial date range comes from the user's
            // SheetQueryDaysBegin/SheetQueryDaysEnd settings.
            string begin = user.SheetQueryDaysBegin;
            string end = user.SheetQueryDaysEnd;
            return new { Begin = begin, End = end };
        }

        protected override object OnLoadPage(OtherExpense entity)
        {
            // The page receives the whole NonBusinessItem dictionary as TopicsDefault.
            DataTable dt = DictionaryBiz.Proxy.GetDictionary("NonBusinessItem");
            return new
            {
                TopicsDefault = dt
            };
        }

        protected override void OnNewEntity(OtherExpense entity)
        {
            // Branch defaults are applied only to new entities whose user has a DefaultBranch.
            // Both the key and the name are decoded from that one encoded value.
            if (entity.IsNewEntity)
            {
                if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
                {
                    entity.BranchId = Sess.User.DefaultBranch.DecodeKeyAsStr();
                    entity.BranchName = StrUtil.DecodeName(Sess.User.DefaultBranch);
                }
            }
            // These fields are overwritten on every call, whether or not the entity is new.
            entity.PayDate = DateTime.Today;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.RPFlag = -1;
        }

        protected override void OnLoadEntity(OtherExpense entity)
        {
        }

        /// <summary>
        /// SheetAmt is rebuilt from the detail ExpenseAmt values, so any total sent by the client
        /// is discarded. Empty details give 0.
        /// </summary>
        protected override void OnSaveEntity(OtherExpense entity)
        {
            //重新计算金额
            double sumAmt = 0;
            foreach (OtherExpenseEntry item in entity.Details)
            {
                //重新计算暂不考虑优惠
                sumAmt += item.ExpenseAmt;
            }
            entity.SheetAmt = sumAmt;
            // Only new sheets get a number, taken from MiscBiz for prefix "OE" and the sheet's
            // BranchId, so BranchId must already be set.
            if (entity.IsNewEntity)
            {
                //新单号
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("OE", entity.BranchId);
                entity.Type = "OE";
            }
        }

        /// <summary>
        /// Checks run in order: memo length, pay date, details. The first failure returns Status 0
        /// with its message.
        /// </summary>
        protected override ObjResult OnValidate(OtherExpense entity)
        {
            ObjResult result = new ObjResult() {Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return result;
            }
            // PayDate is formatted to a date string and parsed back, which drops the time part, so
            // a pay date of today passes and only earlier days fail.
            if (BaseUtil.VarToDate(entity.PayDate.ToString("yyyy-MM-dd")) < DateTime.Today)
            {
                result.Msg = "付款日期不能小于当天！";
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

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult() {Status = 0, Msg = "" };
            // If Sup_Approve returns "1", the sheet is treated as already approved and Approve is
            // never called.
            if (OtherExpenseBiz.Proxy.Sup_Approve(id) == "1")
            {
                result.Msg = "单据在其它地方被审核，不允许重复审核。";
                return result;
            }
            try
            {
                OtherExpenseBiz.Proxy.Approve(id, true, Sess.User.ID);
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
                return result;
            }
            result.Status = 1;
            return result;
        }

        protected override object GetPickData(dynamic obj)
        {
            // Pick data is delegated entirely to DictTablePickController.GetListData.
            return (PagedList)new DictTablePickController().GetListData(obj);
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The Id comes from queryParam, and the detail table is built fresh on each request
            // from GetTable.
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dtResult = GetTable();
            dtResult = GetItemBySheetType(dtResult, sheetType, id, param);
            return dtResult;
        }

        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }
        #endregion

        #region 重写函数
        /// <summary>
        /// 其它费用生成
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheetType"></param>
        /// <returns></returns>
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            DataRow dr = dt.NewRow();
            EntityParams entityParams = new EntityParams();
            // Single quotes in id are doubled so the value stays inside the SQL literal, and a
            // null id becomes an empty string. The filter matches the OptionId exactly and a
            // DictType containing NonBusinessItem.
            entityParams.SqlFilter = string.Format("a.OptionId = '{0}' and a.DictType LIKE '%NonBusinessItem%' ", (id ?? "").Replace("'", "''"));
            List<PelmeRa.Model.BaseInfo.Dictionary> listRes = DictionaryBiz.Proxy.ListByParams(entityParams);
            for (int i = 0; i < listRes.Count; i++)
            {
                // Entries whose OptionId already appears in the table are skipped. Added rows are
                // marked RPFlag "1", named as payable.
                if (!IsExistProduct(dt, listRes[i].OptionId))
                {
                    dr["ExpenseId"] = listRes[i].OptionId;
                    dr["ExpenseName"] = listRes[i].OptionName;
                    dr["Memo"] = "";
                    dr["RPFlag"] = "1";
                    dr["RPFlagName"] = "应付";
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// 检查当前选择是否已存在
        /// </summary>
        /// <param name="ExpenseId"></param>
        /// <returns></returns>
        private bool IsExistProduct(DataTable dt, string ExpenseId)
        {
            // Returns false for a null or empty table. Otherwise it compares ExpenseId as a string
            // (a DBNull cell becomes "") and ignores rows in the Deleted state.
            bool isExist = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if ((row.RowState != System.Data.DataRowState.Deleted) && (row["ExpenseId"] + "" == ExpenseId))
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            return isExist;
        }

        protected DataTable GetTable() {
            // Columns added by name only default to string type. Their names must match the ones
            // GetItemBySheetType writes.
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ExpenseId");
            dt.Columns.Add("ExpenseName");
            dt.Columns.Add("RPFlag");
            dt.Columns.Add("RPFlagName");
            dt.Columns.Add("Memo");
            return dt;
        }
        #endregion
    }
}
