/*
 * Serves the supplier settlement sheet pages, a sheet type the code numbers with the "PS" prefix.
 * For the list page, it builds SQL filters from the client's JSON, with a supplier restriction for
 * operators who lack a grant flag. Check actions return Status 1, or Status 0 with a message: no
 * unapproved sheet for the supplier, and account rows exist up to a date. Detail actions rebuild
 * grid tables from the supplier account query and the prepayment list. Save paths total the
 * entries into sheet amounts, and approval posts through AlliedSupSettleBiz. Reversal builds a
 * negated copy with CopyEntity and approves it together with the original.
 */
using LanteTec.Bll;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Retail;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web.Http;
using LanteTec.Model;

namespace PelmeRa.Web.Controllers.Account
{
    public class AlliedSupSettleController : SheetPageController<AlliedSupSettle>
    {
        /// <summary>
        /// Read once when the controller is constructed, using the current user's organ number as
        /// the scope, and handed to the list page by OnLoadListPage.
        /// </summary>
        SysSetting ssAccountSettleMode = SysSettingBiz.Proxy.LoadByKey("AccountSupplierSettlementByBranchAndDate", Sess.User.OrganNo);
        protected override string GetFuncId()
        {
            // Hands this page's function id to the base page controller.
            return "0989";
        }
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starts from a true condition so each SqlUtil helper can append further clauses to
            // it.
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                string operDateFrom = "";
                string operDateTo = "";
                // Date keys are only collected here and are applied as one range after the loop.
                // Every other key adds its own clause as it is met.
                foreach (var filter in (JObject)obj)
                {
                    if (filter.Key == "OperDateFrom")
                    {
                        operDateFrom = filter.Value.ToString();
                        continue;
                    }
                    if (filter.Key == "OperDateTo")
                    {
                        operDateTo = filter.Value.ToString();
                        continue;
                    }
                    if (filter.Key == "Id")
                    {
                        // Id goes through AndQDoubleLike, while OperId, SupplierId and ApproveFlag
                        // below go through AndQSame.
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + "Id", BaseUtil.VarToStr(filter.Value));
                    }
                    else if (filter.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a." + "OperId", BaseUtil.VarToStr(filter.Value));
                    }
                    else if (filter.Key == "SupplierId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a." + "SupplierId", BaseUtil.VarToStr(filter.Value));
                    }
                    else if (filter.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a." + "ApproveFlag", BaseUtil.VarToStr(filter.Value));
                    }
                    else if (IsColumnName(filter.Key))
                    {
                        // Any other key becomes a column name only if IsColumnName accepts it, so
                        // the key text is written into the SQL only when it holds letters, digits
                        // and underscores.
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + filter.Key, BaseUtil.VarToStr(filter.Value));
                    }
                }

                // A missing start falls back to 2000-01-01 and a missing end falls back to ten
                // years after today, so a range clause is always added whenever a filter object
                // was sent.
                DateTime bginDate = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                DateTime endDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", bginDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
            }
            // Runs even when no filter object was sent. If the operator's GrantSupplierFlag is
            // false, the list is limited to suppliers listed for this operator in
            // OperatorSupplierGrant.
            var Operator = OperatorBiz.Proxy.Load(Sess.User.ID);
            if (!Operator.GrantSupplierFlag)
            {
                sqlFilter = sqlFilter + " and a.SupplierId  in (   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant  LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id  WHERE OperId='" + Sess.User.ID + "' and GrantSupplierFlag<>'1' ) ";
            }
            return sqlFilter;
        }

        private static bool IsColumnName(string name)
        {
            // Rejects empty names and names starting with a digit. "Memo" passes, while "2x" and
            // "a.b" fail.
            if (string.IsNullOrEmpty(name) || char.IsDigit(name[0]))
            {
                return false;
            }
            return name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        protected override dynamic OnLoadListPage()
        {
            // The list page gets the user's default query window plus the settlement-mode setting
            // value.
            var days = user.SheetQueryDaysBegin;
            var end = user.SheetQueryDaysEnd;

            return new { days, end, ssAccountSettleMode.Value };
        }

        protected override void OnNewEntity(AlliedSupSettle entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.BranchFlag = "0";
            entity.PayWay = "A";
            // Yesterday's date is formatted and parsed back, so the time part is dropped and
            // SettleDate lands at midnight.
            entity.SettleDate = BaseUtil.VarToDate(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        }

        [HttpPost]
        public ObjResult HasSheetList(AlliedSupSettle entity)
        {
            // Status stays 0 until every check passes. Only the final path sets it to 1.
            ObjResult rlt = new ObjResult();
            rlt.Status = 0;
            string strBranch = "";
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // BranchId is a semicolon-separated list. Outer semicolons are trimmed, quotes are
                // doubled, and the rest is split by Sys_Fn_Split_By_Char. A sheet then counts only
                // if at least one of its entries belongs to one of those branches.
                strBranch = " and Exists(select 1 from AlliedSupSettleEntry where SheetId=a.Id and BranchId in(select SplitContent from  Sys_Fn_Split_By_Char('" + entity.BranchId.Trim(';').Replace("'", "''") + "',';')))";
            }
            EntityParams eps = new EntityParams();
            // Looks only at sheets with ApproveFlag '0' for this supplier. A null SupplierId
            // becomes an empty string.
            eps.SqlFilter = " 1=1 and a.ApproveFlag='0' and a.SupplierId='" + (entity.SupplierId ?? "").Replace("'", "''") + "' "+strBranch;
            List<AlliedSupSettle> openSheets = AlliedSupSettleBiz.Proxy.ListByParams(eps);
            if (openSheets.Count > 0)
            {
                // Only the first open sheet's Id is reported, even when several exist.
                rlt.Msg = string.Format("此供应商存在未审核的单据{0}，请处理后才能进行下次结算。",openSheets.First().Id);
                return rlt;
            }
            rlt.Status = 1;
            return rlt;
        }
        [HttpPost]
        public dynamic Page2Data(AlliedSupSettle entity)
        {
            ObjResult rlt = new ObjResult();
            rlt.Status = 0;
            rlt.Msg = "";
            DateTime lastPayDate = DateTime.MinValue;
            // The supplier id is decoded with DecodeKeyAsStr for this lookup, but passed as
            // received to SupplierBiz.Proxy.Load below. A DateTime.MinValue result means no
            // earlier payment, and LastPayDate is then left as sent.
            lastPayDate = AlliedSupSettleBiz.Proxy.GetLastPayDate(BaseUtil.DecodeKeyAsStr(entity.SupplierId));
            if (lastPayDate != DateTime.MinValue)
            {
                entity.LastPayDate = lastPayDate.ToShortDateString();
            }
            Supplier supplier = SupplierBiz.Proxy.Load(entity.SupplierId);
            entity.SellWay = supplier.SaleWayName;
            entity.SettleFlag = supplier.SettleFlagName;
            entity.PayDate = BaseUtil.VarToDate(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
            // SettleFlag "1" settles after a number of days and "2" on a day of the month. Any
            // other flag clears the label and the day.
            switch (supplier.SettleFlag)
            {
                case "1":
                    entity.LblSettleDay = "结算天数";
                    entity.SettleDay = BaseUtil.VarToStr(supplier.SettleDays);
                    if (!string.IsNullOrEmpty(entity.LastPayDate) && supplier.SettleDays > 0)
                    {
                        // The candidate pay date is the last pay date plus SettleDays. For
                        // example, a last payment on the 10th with 30 days gives the day 30 days
                        // after the 10th.
                        DateTime payDate = lastPayDate.Date.AddDays(supplier.SettleDays);
                        // PayDate is replaced only when DateUtil.Compare reports the candidate
                        // after today and the current PayDate is before 2000-01-01.
                        if (DateUtil.Compare(TimeType.Day, payDate, DateTime.Today) > 0 && entity.PayDate < BaseUtil.VarToDate("2000-01-01"))
                        {
                            entity.PayDate = BaseUtil.VarToDate(payDate.ToShortDateString());
                        }
                    }
                    break;
                case "2":
                    entity.LblSettleDay = "结账日";
                    entity.SettleDay = BaseUtil.VarToStr(supplier.SettleDay);
                    if (!string.IsNullOrEmpty(entity.LastPayDate) && supplier.SettleDay > 0)
                    {
                        // Moves to the month after the last payment, then clamps SettleDay to that
                        // month's length. For example, SettleDay 31 after a January payment gives
                        // min(31, 28) = 28 in a non-leap February.
                        DateTime payDate = lastPayDate.Date.AddMonths(1);
                        int maxDay = DateTime.DaysInMonth(payDate.Year, payDate.Month);
                        int payDay = supplier.SettleDay < maxDay ? supplier.SettleDay : maxDay;
                        DateTime newPayDate = new DateTime(payDate.Year, payDate.Month, payDay);
                        if (DateUtil.Compare(TimeType.Day, newPayDate, DateTime.Today) > 0 && entity.PayDate < BaseUtil.VarToDate("2000-01-01"))
                        {
                            entity.PayDate = BaseUtil.VarToDate(newPayDate.ToShortDateString());
                        }
                    }
                    break;
                default:
                    entity.LblSettleDay = "";
                    entity.SettleDay = "";
                    break;
            }
            
            rlt.Status = 1;
            return new { Result = rlt, Sheet = entity };
        }
        [HttpPost]
        public dynamic HasSupplierAccount(AlliedSupSettle entity)
        {
            ObjResult rlt = new ObjResult();
            rlt.Status = 0;
            // An unset DateTime is DateTime.MinValue, which falls below 1900-01-02, so a missing
            // PayDate is caught here.
            if (entity.PayDate < Convert.ToDateTime("1900-01-02"))
            {
                rlt.Msg = "本次结算日期不能为空";
                return rlt;
            }
            // Compares at day granularity through DateUtil.Compare, so the time of day on PayDate
            // plays no part.
            if (DateUtil.Compare(TimeType.Day, BaseUtil.VarToDate(entity.PayDate), DateTime.Today) < 0)
            {
                rlt.Msg = "本次结算日期不能大于今天";
                return rlt;
            }
            // Appending " 23:59:59" makes the query include the whole PayDate day. Zero rows means
            // there is nothing to settle for this supplier under the given branch flag and
            // branches.
            if (AlliedSupSettleBiz.Proxy.GetAlliedSupplierAccount(entity.SupplierId, entity.PayDate.ToString("yyyy-MM-dd") + " 23:59:59", Sess.User.ID, entity.BranchFlag, entity.BranchId).Rows.Count == 0)
            {
                rlt.Msg = "此供应商与所选机构没有账款信息或未对账，或往来账已平衡。";
                return rlt;
            }
            rlt.Status = 1;
            return rlt;
        }
        [HttpPost]
        public dynamic AddDetails(AlliedSupSettle entity)
        {
            // Status "0" queries by PayDate with the sheet's branch flag and branches.
            return GetDetails(entity, "0");
        }
        [HttpPost]
        public dynamic AddDetailsInfo(AlliedSupSettle entity)
        {
            // Status "1" queries by SettleDate with no branch filter, and lists prepayments with
            // no branch or date.
            return GetDetails(entity, "1");
        }
        [HttpPost]
        public dynamic GetDetails(AlliedSupSettle entity, string status)
        {
            ObjResult rlt = new ObjResult();
            rlt.Status = 0;
            rlt.Msg = "";

            // The two tables start empty with fixed column sets. Rows are appended in the order
            // the queries return them.
            DataTable detailTable = GetTable();
            DataTable prepayTable = GetTable2();
            int line = 1;
            double payAmt = BaseUtil.VarToFloat(entity.SheetPayAmt);

            DataTable table = new DataTable();
            DataTable table2 = new DataTable();
            if (status == "0")
            {
                table = AlliedSupSettleBiz.Proxy.GetAlliedSupplierAccount(entity.SupplierId, entity.PayDate.ToString("yyyy-MM-dd") + " 23:59:59", Sess.User.ID, entity.BranchFlag, entity.BranchId);
                // Unlike the account query, the prepayment list gets PayDate with its own time
                // part, not end of day.
                table2 = SupSheetStatusBiz.Proxy.ListByAlliedSup(entity.SupplierId, Sess.User.ID, entity.BranchId, entity.PayDate.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                table = AlliedSupSettleBiz.Proxy.GetAlliedSupplierAccount(entity.SupplierId, BaseUtil.VarToStr(entity.SettleDate.ToString("yyyy-MM-dd")) + " 23:59:59", Sess.User.ID, null, null);
                table2 = SupSheetStatusBiz.Proxy.ListByAlliedSup(entity.SupplierId, Sess.User.ID, null, null);
            }
            foreach (DataRow accountRow in table.Rows)
            {
                DataRow detailRow = detailTable.NewRow();
                // Sequence numbers rows from 1 in query order. RPFlag is always -1 for account
                // rows.
                detailRow["Sequence"] = line++;
                detailRow["AccountDate"] = accountRow["OperDate"];
                detailRow["RPFlag"] = -1;
                detailRow["SalesQty"] = accountRow["SalesQty"];
                detailRow["SalesAmt"] = accountRow["SalesAmt"];
                detailRow["PosQty"] = accountRow["PosQty"];
                detailRow["POSAmt"] = accountRow["POSAmt"];
                detailRow["PFSalesQty"] = accountRow["PFSalesQty"];
                detailRow["PFSalesAmt"] = accountRow["PFSalesAmt"];
                detailRow["PoolAmt"] = accountRow["PoolAmt"];
                detailRow["SheetAmt"] = accountRow["SheetAmt"];
                detailRow["PaidAmt"] = accountRow["PaidAmt"];
                detailRow["NotPaidAmt"] = accountRow["NotPaidAmt"];
                // The system value is read again for every row. When it is "1", PayAmt = SheetAmt
                // − PaidAmt, for example 500 − 200 = 300. Otherwise PayAmt is left unset in the
                // row.
                if (MiscBiz.Proxy.GetSystemValue("AccountSheetAmtEqualPayAmt", "0") == "1")
                {
                    detailRow["PayAmt"] = BaseUtil.VarToDecimal(accountRow["SheetAmt"]) - BaseUtil.VarToDecimal(accountRow["PaidAmt"]);
                }
                payAmt -= BaseUtil.VarToFloat(detailRow["PayAmt"]);
                detailRow["SmallAmt"] = accountRow["SmallAmt"];
                detailRow["BranchId"] = accountRow["BranchId"];
                detailRow["BranchName"] = accountRow["BranchName"];
                detailRow["BeginSign"] = accountRow["BeginSign"];
                detailRow["VoucherId"] = accountRow["VoucherId"];
               
                detailTable.Rows.Add(detailRow);
            }
            int i2 = 1;
            foreach (DataRow dr in table2.Rows)
            {
                DataRow prepayRow = prepayTable.NewRow();
                // Prepayment rows keep their own sequence from 1. Every row gets the same sheet
                // type name, standing for a supplier prepayment sheet.
                prepayRow["Sequence"] = i2++;
                prepayRow["VoucherId"] = dr["SheetId"];
                prepayRow["SheetTypeName"] = "供应商预付款单";
                prepayRow["BranchId"] = dr["BranchId"];
                prepayRow["BranchName"] = dr["BranchName"];
                prepayRow["SheetAmt"] = dr["SheetAmt"];
                prepayRow["PayDate"] = dr["PayDate"];
                prepayRow["Memo"] = dr["Memo"];
                prepayTable.Rows.Add(prepayRow);
            }
           
            // Bank and tax details are copied onto the sheet only when the supplier is found.
            // Otherwise the values sent by the client remain.
            Supplier model = SupplierBiz.Proxy.Load(entity.SupplierId);
            if (model != null)
            {
                entity.AccountNo = model.AccountNo;
                entity.Addr = BaseUtil.VarToStr(model.Addr);
                entity.Bank = BaseUtil.VarToStr(model.Bank);
                entity.TaxNo = BaseUtil.VarToStr(model.TaxNo);
            }
            rlt.Status = 1;
            return new { Result = rlt, Sheet = entity, Detail = detailTable, Detail2 = prepayTable };
        }
        protected DataTable GetTable()
        {
            // Each name is added through DataColumnCollection.Add(string), so every column is a
            // string column. FlowId is never filled by GetDetails.
            return new DataTable
            {
                Columns = {
                    "FlowId",
                    "Sequence",
                    "AccountDate",
                    "RPFlag",
                    "SalesQty",
                    "SalesAmt",
                    "PosQty",
                    "POSAmt",
                    "PFSalesQty",
                    "PFSalesAmt",
                    "PoolAmt",
                    "SheetAmt",
                    "PaidAmt",
                    "NotPaidAmt",
                    "PayAmt",
                    "SmallAmt",
                    "BranchId",
                    "BranchName",
                    "BeginSign",
                    "VoucherId"
                }
            };
        }

        protected DataTable GetTable2()
        {
            return new DataTable
            {
                Columns = {
                    "FlowId",
                    "Sequence",
                    "VoucherId",
                    "SheetTypeName",
                    "BranchId",
                    "BranchName",
                    "SheetAmt",
                    "PayDate",
                    "Memo"
                }
            };
        }
        [HttpPost]
        public dynamic SaveEntity(AlliedSupSettle entity)
        {
            ObjResult rlt = new ObjResult();
            rlt.Status = 0;
            rlt.Msg = "";
            // Totals start at zero, so a sheet with no entries or no prepayments still gets
            // defined amounts.
            double sheetAmt = 0;
            double detailAmt = 0;
            double detailPayAmt = 0;
            if (entity.Details2 != null && entity.Details2.Count > 0)
            {
                sheetAmt = BaseUtil.VarToFloat(entity.Details2.Sum(x => x.SheetAmt), 2);
            }
            if (entity.Details != null && entity.Details.Count > 0)
            {
                detailAmt = BaseUtil.VarToFloat(entity.Details.Sum(x => x.PayAmt + x.SmallAmt), 2);
                detailPayAmt = BaseUtil.VarToFloat(entity.Details.Sum(x => x.PayAmt), 2);
            }
            // SheetAmt counts PayAmt plus SmallAmt, while SheetPayAmt counts PayAmt only, and both
            // add the prepayment sum. For example, entries with PayAmt 100 and 50, SmallAmt 1 and
            // 0.5, and a prepayment of 20 give SheetAmt 171.5 and SheetPayAmt 170.
            entity.SheetAmt = BaseUtil.VarToFloat(detailAmt + sheetAmt, 2);
            entity.SheetPayAmt = BaseUtil.VarToFloat(detailPayAmt + sheetAmt, 2);
            if (entity.IsNewEntity)
            {
                // A new sheet number is drawn from GetSheetNo with the "PS" prefix and the user's
                // organ. RedState "0" marks an ordinary sheet.
                entity.Id = MiscBiz.Proxy.GetSheetNo("PS", Sess.User.OrganNo);
                entity.Type = "PS";
                entity.RedState = "0";
            }
            entity.PayWay = "A";
            // SettleDate is overwritten with PayDate, so the date the client checked against
            // becomes the settlement date.
            entity.SettleDate = entity.PayDate;
            Supplier model = SupplierBiz.Proxy.Load(entity.SupplierId);
            entity.AccountNo = BaseUtil.VarToStr(model.AccountNo);
            entity.Addr = BaseUtil.VarToStr(model.Addr);
            entity.Bank = BaseUtil.VarToStr(model.Bank);
            entity.TaxNo = BaseUtil.VarToStr(model.TaxNo);
            rlt.Status = 1;
            // Status is set to 1 before the insert and reset to 0, with the exception message, if
            // the insert throws. The entity is returned in both cases.
            try
            {
                WebGlobal.CreateSvcClient(typeof(AlliedSupSettle)).Insert(entity);
            }
            catch (Exception ex)
            {
                rlt.Status = 0; rlt.Msg = ex.Message;
            }
            return new { Result = rlt, Sheet = entity };
        }
        protected override dynamic OnLoadPage(AlliedSupSettle entity)
        {
            return new
            {
                List = PaymentBiz.Proxy.getAllPayment().Where(c => c.FlagStr == "1" || c.FlagStr == "2").ToList()
            };
        }
        protected override void OnLoadEntity(AlliedSupSettle entity)
        {
            if (entity.IsNewEntity)
            {
                // Only new sheets get the yesterday-at-midnight default. Loaded sheets keep their
                // stored SettleDate.
                entity.SettleDate = BaseUtil.VarToDate(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
            }
        }
        [HttpPost]
        protected override ObjResult OnValidate(AlliedSupSettle entity)
        {
            ObjResult rlt = new ObjResult();
            rlt.Status = 0;
            rlt.Msg = "";
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                rlt.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return rlt;
            }
            // Both sides are converted through "yyyy-MM-dd" strings, so only calendar days are
            // compared and a settlement dated today passes.
            if (BaseUtil.VarToDate(entity.SettleDate.ToString("yyyy-MM-dd")) > BaseUtil.VarToDate(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                rlt.Msg = "结算日期不能大于当天。";
                return rlt;
            }
            rlt.Status = 1;
            return rlt;
        }
        [HttpPost]
        public ObjResult HasSheetListInfo(AlliedSupSettle entity)
        {
            ObjResult rlt = new ObjResult();
            rlt.Status = 0;
            // An id that decodes to empty stops here with a request to choose a supplier.
            string supplierId = BaseUtil.DecodeKeyAsStr(entity.SupplierId);
            if (string.IsNullOrEmpty(supplierId))
            {
                rlt.Msg = "请选择供应商。";
                return rlt;
            }
            EntityParams eps = new EntityParams();
            eps.SqlFilter = " 1=1 and a.ApproveFlag='0' and a.SupplierId='" + supplierId.Replace("'", "''") + "' ";
            List<AlliedSupSettle> openSheets = AlliedSupSettleBiz.Proxy.ListByParams(eps);
            // The open-sheet block applies only to new sheets, so editing an existing unapproved
            // sheet is not stopped by its own presence.
            if (entity.IsNewEntity&&openSheets.Count > 0)
            {
                rlt.Msg = "供应商有未审核的结算单，请处理后才能进行下次结算。";
                return rlt;
            }
            // Runs the same account query that AddDetailsInfo uses: SettleDate to end of day and
            // no branch filter.
            if (AlliedSupSettleBiz.Proxy.GetAlliedSupplierAccount(supplierId, BaseUtil.VarToStr(entity.SettleDate.ToString("yyyy-MM-dd")) + " 23:59:59", Sess.User.ID, null, null).Rows.Count == 0)
            {
                rlt.Msg = "供应商没有账款信息,或往来账已平衡。";
                return rlt;
            }
        
            rlt.Status = 1;
            return rlt;
        }

        /// <summary>
        /// Computes the same totals and numbering as SaveEntity, then stamps the sheet Id onto
        /// every child row.
        /// </summary>
        protected override void OnSaveEntity(AlliedSupSettle entity)
        {
            double sheetAmt=0;
            double detailAmt = 0;
            double detailPayAmt = 0;
            if (entity.Details2 != null && entity.Details2.Count > 0)
            {
                sheetAmt = BaseUtil.VarToFloat(entity.Details2.Sum(x => x.SheetAmt), 2);
            }
            if (entity.Details != null && entity.Details.Count > 0)
            {
                detailAmt = BaseUtil.VarToFloat(entity.Details.Sum(x => x.PayAmt + x.SmallAmt), 2);
                detailPayAmt = BaseUtil.VarToFloat(entity.Details.Sum(x => x.PayAmt), 2);
            }
            entity.SheetAmt = BaseUtil.VarToFloat(detailAmt + sheetAmt, 2);
            entity.SheetPayAmt = BaseUtil.VarToFloat(detailPayAmt + sheetAmt, 2);
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("PS", Sess.User.OrganNo);
                entity.Type = "PS";
                entity.RedState = "0";

            }
            // Must run after the Id assignment above, so that rows of a new sheet carry the
            // freshly generated number.
            foreach (AlliedSupSettleEntry entry in entity.Details)
            {
                entry.SheetId = entity.Id;
            }
            foreach (AlliedSupSettleExtra extra in entity.Details2)
            {
                extra.SheetId = entity.Id;
            }
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult rlt = new ObjResult();
            rlt.Status = 0;
            rlt.Msg = "";
            // Passing null for both trailing arguments marks a plain approval rather than a
            // reversal. Status is set to 1 once the call returns.
            AlliedSupSettleBiz.Proxy.Approve(id,Sess.User.ID,Sess.User.OperBranchId, null, null);
            rlt.Status = 1;
            return rlt;
        }

        protected override ObjResult OnReverse(string id)
        {
            ObjResult rlt = new ObjResult();
            AlliedSupSettle model = AlliedSupSettleBiz.Proxy.Load(id);
            // RedState "1" blocks a second reversal. The copy built below carries "2", and
            // ordinary sheets carry "0".
            if (model.RedState != "1")
            {
                AlliedSupSettle redModel = this.CopyEntity(model, true);
                // The original and its negated copy are handed to Approve together with the
                // original's id.
                AlliedSupSettleBiz.Proxy.Approve(id, Sess.User.ID, Sess.User.OperBranchId, redModel, model);
                // The message reports the number of the newly created reversal sheet.
                rlt.Msg = "红冲成功,产生红冲单据[" + redModel.Id + "])";
            }
            else
            {
                rlt.Msg = "此单已被红冲,不能多次红冲！";
                return rlt;
            }
            rlt.Status = 1;
            return rlt;
        }
        private AlliedSupSettle CopyEntity(AlliedSupSettle old, bool isRedFlag)
        {
            // A source with RedState "2" is itself a reversal copy. Its memos are blanked when it
            // is copied without reversal.
            bool sourceIsRedCopy = old.RedState == "2";
            // Each call draws a new sheet number, even when the copy is later not saved.
            string sheetNo = MiscBiz.Proxy.GetSheetNo("PS", Sess.User.OrganNo);
            // When isRedFlag is set, the two header amounts are negated, RedState becomes "2" and
            // RedSheetId points back to the original. The copy is always unapproved and stamped
            // with the current user, organ and time.
            AlliedSupSettle copy = new AlliedSupSettle
            {
                Id = sheetNo,
                Type = old.Type,
                SupplierId = old.SupplierId,
                SheetAmt = isRedFlag ? (-old.SheetAmt) : old.SheetAmt,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = (isRedFlag ? "红冲单" : (sourceIsRedCopy ? "" : old.Memo)),
                PayWay = old.PayWay,
                SettleDate = old.SettleDate,
                SheetPayAmt = (isRedFlag ? (-old.SheetPayAmt) : old.SheetPayAmt),
                RedState = (isRedFlag ? "2" : "0"),
                RedSheetId = (isRedFlag ? old.Id : null)
            };
            // Entries keep their Sequence, dates, branch and voucher. Each quantity and amount is
            // negated for a reversal, so adding the copy to the original nets to zero.
            foreach (AlliedSupSettleEntry source in old.Details)
            {
                AlliedSupSettleEntry copyEntry = new AlliedSupSettleEntry
                {
                    SheetId = copy.Id,
                    Sequence = source.Sequence,
                    RPFlag = source.RPFlag,
                    AccountDate = source.AccountDate,
                    SalesQty = (isRedFlag ? (-source.SalesQty) : source.SalesQty),
                    SalesAmt = (isRedFlag ? (-source.SalesAmt) : source.SalesAmt),
                    POSAmt = (isRedFlag ? (-source.POSAmt) : source.POSAmt),
                    PosQty = (isRedFlag ? (-source.PosQty) : source.PosQty),
                    PFSalesQty = (isRedFlag ? (-source.PFSalesQty) : source.PFSalesQty),
                    PFSalesAmt = (isRedFlag ? (-source.PFSalesAmt) : source.PFSalesAmt),
                    PoolAmt = (isRedFlag ? (-source.PoolAmt) : source.PoolAmt),
                    SheetAmt = (isRedFlag ? (-source.SheetAmt) : source.SheetAmt),
                    PaidAmt = (isRedFlag ? (-source.PaidAmt) : source.PaidAmt),
                    PayAmt = (isRedFlag ? (-source.PayAmt) : source.PayAmt),
                    SmallAmt = (isRedFlag ? (-source.SmallAmt) : source.SmallAmt),
                    BranchId = source.BranchId,
                    BeginSign = source.BeginSign,
                    VoucherId = BaseUtil.VarToStr(source.VoucherId),
                    Memo = (isRedFlag ? ("红冲单(被红冲单据编号[" + old.Id + "])") : (sourceIsRedCopy ? "" : source.Memo))
                };
                copy.Details.Add(copyEntry);
            }
            // Prepayment rows are copied the same way: only SheetAmt is negated, and PayDate and
            // VoucherId are kept.
            foreach (AlliedSupSettleExtra source in old.Details2)
            {
                AlliedSupSettleExtra copyExtra = new AlliedSupSettleExtra
                {
                    SheetId = copy.Id,
                    Sequence = source.Sequence,
                    VoucherId = source.VoucherId,
                    BranchId = source.BranchId,
                    SheetAmt = (isRedFlag ? (-source.SheetAmt) : source.SheetAmt),
                    PayDate = source.PayDate,
                    Memo = (isRedFlag ? ("红冲单(被红冲单据编号[" + old.Id + "])") : (sourceIsRedCopy ? "" : source.Memo))
                };
                copy.Details2.Add(copyExtra);
            }
            return copy;
        }
    }
}
