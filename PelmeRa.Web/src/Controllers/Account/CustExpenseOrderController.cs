/*
 * Serves customer expense sheets of type "CF" through the generic sheet page controller, whose
 * hooks it overrides. It builds the SQL filter for the list from a JSON criteria object and fills
 * defaults for new sheets. Before a save it validates the sheet and recomputes its total. It
 * approves sheets, and it reverses them by saving a negated copy through the same Approve call. It
 * also supplies expense rows for the detail grid as a DataTable.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Model.Account;
using PelmeRa.Bll.Account;
using PelmeRa.Web.Models;
using PelmeRa.Model;
using PelmeRa.Bll;
using Newtonsoft.Json;
using LanteTec.Model;

namespace PelmeRa.Web.Controllers.Account
{
    public class CustExpenseOrderController : Page.SheetPageController<PelmeRa.Model.Account.CustExpenseOrder>
    {
        protected override string GetFuncId()
        {
            return "0908";
        }

        /// <summary>
        /// Reads obj as a JObject of criteria and builds the clause from " 1=1 ", so each SqlUtil
        /// call can append an AND term. A null obj returns just " 1=1 ", with no date range.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string where = " 1=1 ";
            if (obj != null)
            {
                string strOperDateFrom = "";
                string strOperDateTo = "";
                foreach (var item in (Newtonsoft.Json.Linq.JObject)obj)
                {
                    if (item.Key == "OperDateFrom")
                        strOperDateFrom = item.Value.ToString();
                    else if (item.Key == "OperDateTo")
                        strOperDateTo = item.Value.ToString();
                    else if (item.Key == "CustomerId")
                        SqlUtil.AndQSame(ref where, "a.CustomerId", BaseUtil.VarToStr(item.Value));
                    else if (item.Key == "BranchId")
                        SqlUtil.AndQSame(ref where, "a.BranchId", BaseUtil.VarToStr(item.Value));
                    else if (item.Key == "OperId")
                        SqlUtil.AndQSame(ref where, "a.OperId", BaseUtil.VarToStr(item.Value));
                    else if (item.Key == "ApproveFlag")
                        SqlUtil.AndQSame(ref where, "a.ApproveFlag", BaseUtil.VarToStr(item.Value));
                    else if (Regex.IsMatch(item.Key, @"^\w+$"))
                        SqlUtil.AndQDoubleLike(ref where, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                }
                // Once obj is non-null, the date range is always applied: a missing start becomes
                // 2000-01-01 and a missing end becomes ten years after today. Both are passed as
                // yyyy-MM-dd.
                DateTime operDateFrom = string.IsNullOrEmpty(strOperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(strOperDateFrom);
                DateTime operDateTo = string.IsNullOrEmpty(strOperDateTo) ? System.DateTime.Today.AddYears(10) : BaseUtil.VarToDate(strOperDateTo);
                SqlUtil.AndQSmallDate(ref where, "a.operDate", operDateFrom.ToString("yyyy-MM-dd"), operDateTo.ToString("yyyy-MM-dd"));
            }
            return where;
        }

        /// <summary>
        /// Gives the list page its default query dates from user and the reversal permission from
        /// Sess.User.
        /// </summary>
        protected override object OnLoadListPage()
        {
            var beginDate = user.SheetQueryDaysBegin;
            var endDate = user.SheetQueryDaysEnd;
            return new
            {
                SheetDateBegin = beginDate,
                SheetDateEnd = endDate,
                ReverseAllowed = Sess.User.SystemReverseAllowed
            };
        }

        protected override object OnLoadPage(CustExpenseOrder entity)
        {
            // Empty params, so every expense is returned for the page's lookup whatever the entity
            // is.
            var param = new EntityParams();
            return new { Expenses = ExpenseBiz.Proxy.ListByParams(param) };
        }

        protected override void OnNewEntity(CustExpenseOrder entity)
        {
            // DefaultBranch holds an encoded key and name, split by the two decode helpers. The
            // branch is only defaulted for a new entity with a non-empty default branch, while the
            // fields below are set every time.
            if (entity.IsNewEntity && !string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                entity.BranchId = Sess.User.DefaultBranch.DecodeKeyAsStr();
                entity.BranchName = StrUtil.DecodeName(Sess.User.DefaultBranch);
            }
            entity.PayDate = System.DateTime.Today;
            entity.OperDate = System.DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.RPFlag = 1;
        }

        protected override void OnLoadEntity(CustExpenseOrder entity)
        {
        }

        /// <summary>
        /// Recomputes SheetAmt from the details, so a client-sent total is replaced. For example,
        /// details of 120.5 and 30 give 150.5.
        /// </summary>
        protected override void OnSaveEntity(CustExpenseOrder entity)
        {
            double total = 0;
            foreach (var detail in entity.Details)
            {
                total += detail.ExpenseAmt;
            }

            entity.SheetAmt = total;
            // Only new sheets get a number from GetSheetNo with prefix "CF" and their branch, with
            // RedState "0". Existing sheets keep their Id.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("CF", entity.BranchId);
                entity.Type = "CF";
                entity.RedState = "0";
            }
        }

        /// <summary>
        /// Returns Status 0 with the first failing message, checking in order: memo length, voucher
        /// length, pay date, empty details, then each expense id. Status becomes 1 only after all
        /// pass.
        /// </summary>
        protected override ObjResult OnValidate(CustExpenseOrder entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100)) { result.Msg = "备注长度不能超过100位字符（50个汉字）！"; return result; }
            if (!WebUI.LenValidate(entity.VoucherId, 16)) { result.Msg = "业务单号不能超过16位字符（8个汉字）！"; return result; }
            // Formatting and reparsing drops the time part, so any time on today's date passes and
            // yesterday fails.
            if (BaseUtil.VarToDate(entity.PayDate.ToString("yyyy-MM-dd")) < DateTime.Today) { result.Msg = "付款日期不能小于当天！"; return result; }
            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }
            foreach (var detail in entity.Details)
            {
                // The lookup must echo the same id back; any other return rejects the detail and
                // names the id.
                if (BaseUtil.VarToStr(detail.ExpenseId) != SupExpenseOrderBiz.Proxy.getIdBy_Expence(detail.ExpenseId))
                {
                    result.Msg = "不存在费用编码[" + BaseUtil.VarToStr(detail.ExpenseId) + "]的费用信息。";
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// RedState "1" marks a sheet already reversed, which is refused. Otherwise a sheet with
        /// settlements is refused. If not, a negated copy is built and Approve receives both the
        /// copy and the original.
        /// </summary>
        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult();
            var entity = CustExpenseOrderBiz.Proxy.Load(id);
            if (entity.RedState != "1")
            {
                if (CustSettleBiz.Proxy.IsExistsSettled(id))
                {
                    result.Msg = "客户费用单已经存在结算业务，不能红冲，请重新选择!";
                    return result;
                }
                var redEntity = CopyEntity(entity, true);
                CustExpenseOrderBiz.Proxy.Approve(id, true, Sess.User.ID, redEntity, entity);
                result.Msg = "红冲成功,产生红冲单据[" + redEntity.Id + "])";
            }
            else
            {
                result.Msg = "此单已被红冲,不能多次红冲！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Builds a copy of old for reversal when isRedFlag is true. The new number comes from the
        /// operator's OrganNo, not old.BranchId. Amounts are negated, so 200 becomes -200 and a
        /// detail of 50 becomes -50. RedSheetId links back to old.
        /// </summary>
        private CustExpenseOrder CopyEntity(CustExpenseOrder old, bool isRedFlag)
        {
            bool isRedNew = old.RedState == "2";
            CustExpenseOrder entity = new CustExpenseOrder
            {
                Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("CF", Sess.User.OrganNo),
                Type = old.Type,
                CustomerId = old.CustomerId,
                SheetAmt = isRedFlag ? -old.SheetAmt : old.SheetAmt,
                OperId = Sess.User.ID,
                OperDate = System.DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag?"红冲单":(isRedNew?"":old.Memo),
                PayDate = System.DateTime.Now,
                RPFlag = old.RPFlag,
                BranchId = old.BranchId,
                RedState = isRedFlag?"2":"0",
                RedSheetId = isRedFlag?old.Id:null
            };
            foreach (var oldItem in old.Details)
            {
                // Each copied detail points at the new sheet Id and keeps its Sequence, RPFlag,
                // ExpenseId and Memo.
                var entry = new CustExpenseOrderEntry
                {
                    SheetId = entity.Id,
                    Sequence = oldItem.Sequence,
                    RPFlag = oldItem.RPFlag,
                    ExpenseId=oldItem.ExpenseId,
                    ExpenseAmt=isRedFlag?-oldItem.ExpenseAmt:oldItem.ExpenseAmt,
                    Memo=oldItem.Memo
                };
                entity.Details.Add(entry);
            }
            return entity;
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            // A return of "1" is taken as already approved elsewhere, so the call stops before
            // Approve.
            if (CustExpenseOrderBiz.Proxy.Cus_Approve(id) == "1")
            {
                result.Msg = "单据在其它地方被审核，不允许重复审核。";
                return result;
            }
            try
            {
                // Null red and original entities make this a plain approval, unlike OnReverse. Any
                // exception is turned into a Status 0 message.
                CustExpenseOrderBiz.Proxy.Approve(id, true, Sess.User.ID, null, null);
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
            // Expense picking is delegated to ExpensePickController's list query.
            PagedList list = new Pick.ExpensePickController().GetListData(obj);
            return list;
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            // Starts from an empty grid table, so the result holds at most the rows added for
            // queryParam.Id.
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
            string quoteTemplateId = param.EnquiryTemplateId;

            DataRow addRow = dt.NewRow();

            EntityParams entityPamras = new EntityParams();
            // Single quotes are doubled so the id stays inside the SQL string literal; a null id
            // becomes an empty string.
            entityPamras.SqlFilter = "a.Id = '" + (id ?? "").Replace("'", "''") + "'";

            var expenses = ExpenseBiz.Proxy.ListByParams(entityPamras);

            for (int i = 0; i < expenses.Count; i++)
            {
                // Rows for an expense already in the table, not counting deleted rows, are
                // skipped. New rows are marked RPFlag "0" with its name text, and FlowId is left
                // empty.
                if (!IsExistProduct(dt, expenses[i].Id))
                {

                    addRow["ExpenseId"] = expenses[i].Id;
                    addRow["ExpenseName"] = expenses[i].Name;
                    addRow["Memo"] = expenses[i].Memo;

                    addRow["RPFlag"] = "0";
                    addRow["RPFlagName"] = "应收";

                    dt.Rows.Add(addRow);
                }
            }

            return dt;
        }

        /// <summary>
        /// Linear scan returning true on the first live row whose ExpenseId matches; a null or
        /// empty table gives false.
        /// </summary>
        private bool IsExistProduct(DataTable dt, string ExpenseId)
        {
            bool result = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow tgrow in dt.Rows)
                {
                    if (tgrow.RowState != DataRowState.Deleted && tgrow["ExpenseId"].ToString() == ExpenseId)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        protected DataTable GetTable()
        {
            // Columns added by name only are string columns, so every value is stored as text.
            DataTable table = new DataTable
            {
                Columns = { "FlowId", "ExpenseId", "ExpenseName", "RPFlag", "RPFlagName", "Memo" }
            };

            return table;
        }

    }
}
