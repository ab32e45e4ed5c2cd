/*
 * Handles supplier settlement sheets of type SS: filtering the list, checking before a new
 * settlement, building the grid of open vouchers, saving, approving and reversing. A new
 * settlement usually starts with HasSheetList or HasSheetListInfo, which refuse when the supplier
 * already has an unapproved sheet. Page2Data then fills a default pay date, HasSupplierAccount
 * confirms there are open items, and AddDetails or AddDetailsInfo turn SupSheetStatusBiz rows into
 * the grid. SaveEntity drops empty lines, totals the amounts, blocks vouchers that have been
 * reversed, numbers the sheet and inserts it. SQL conditions are built as text, and SqlText
 * doubles any single quotes in values placed inside them.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Retail;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using System;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net.Http.Formatting;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using PelmeRa.Web.Models;
using LanteTec.Model;
using LanteTec.Bll;
using ZalvoRa.Core;
using GalvaVio.Web;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Account
{
    public class SupSettleController : Controllers.Page.SheetPageController<SupSettle>
    {
        protected override string GetFuncId()
        {
            return "0907";
        }

        /// <summary>
        /// Builds the WHERE text for the sheet list from the posted JSON query object, starting
        /// from "1=1" so that every extra condition can be added with "and".
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string where = " 1=1 ";

            if (obj != null)
            {
                string beginDate = "";
                string endDate = "";
                // The date bounds are only collected inside the loop and applied once after it, so
                // the two date keys can arrive in any order.
                foreach (var q in (JObject)obj)
                {
                    if (q.Key == "OperDateFrom")
                    {
                        beginDate = q.Value.ToString();
                    }
                    else if (q.Key == "OperDateTo")
                    {
                        endDate = q.Value.ToString();
                    }
                    else if (q.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref where, "a.Id", BaseUtil.VarToStr(q.Value));
                    }
                    else if (q.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref where, "a.OperId", BaseUtil.VarToStr(q.Value));
                    }
                    else if (q.Key == "SupplierId")
                    {
                        SqlUtil.AndQSame(ref where, "a.SupplierId", BaseUtil.VarToStr(q.Value));
                    }
                    else if (q.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref where, "a.ApproveFlag", BaseUtil.VarToStr(q.Value));
                    }
                    else if (Regex.IsMatch(q.Key, @"^\w+$"))
                    {
                        SqlUtil.AndQDoubleLike(ref where, "a." + q.Key, BaseUtil.VarToStr(q.Value));
                    }

                }
                // With no lower bound the range starts at 2000-01-01, and with no upper bound it
                // ends ten years after today, so the date condition is always added whenever a
                // query object is posted.
                DateTime beginValidity = String.IsNullOrEmpty(beginDate) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(beginDate);
                DateTime endValidity = String.IsNullOrEmpty(endDate) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(endDate);
                SqlUtil.AndQSmallDate(ref where, "a.operDate", beginValidity.ToString("yyyy-MM-dd"), endValidity.ToString("yyyy-MM-dd"));
            }
          
            // Operators without the GrantSupplierFlag only see sheets for suppliers listed for
            // them in OperatorSupplierGrant; this condition is added even when no query object is
            // posted.
            var operator1 = OperatorBiz.Proxy.Load(Sess.User.ID);
            if (!operator1.GrantSupplierFlag)
            {
                where += " and a.SupplierId  in (   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant  LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id  WHERE OperId='" + SqlText(Sess.User.ID) + "' and GrantSupplierFlag<>'1' ) ";
            }
            return where;
        }

        protected override object OnLoadListPage()
        {
            // Supplies the list page with the user's default query date range and the value of the
            // settlement-by-branch-and-date setting loaded into the field below.
            string startTime = user.SheetQueryDaysBegin;
            string endTime = user.SheetQueryDaysEnd;
            return new { startTime, endTime, ssAccountSettleMode.Value };
        }

        protected override void OnNewEntity(SupSettle entity)
        {
            // Defaults for a new sheet come from the session user: now as the operation date, and
            // the user's organ, id and name.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.BranchFlag = "0";
            entity.PayWay = "A";
        }

        /// <summary>
        /// Refuses to start a settlement while the supplier has any unapproved settlement sheet,
        /// optionally limited to sheets that have entries in the chosen branches.
        /// </summary>
        [HttpPost]
        public ObjResult HasSheetList(SupSettle entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            string branchStr = "";
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // BranchId is a semicolon-separated list; leading and trailing semicolons are
                // trimmed before the database function Sys_Fn_Split_By_Char splits it on ';'.
                branchStr = " and Exists(select 1 from SupSettleEntry where SheetId=a.Id and BranchId in(select SplitContent from  Sys_Fn_Split_By_Char('" + SqlText(entity.BranchId.Trim(';')) + "',';')))";
            }

            EntityParams param = new EntityParams();
            param.SqlFilter = " 1=1 and ApproveFlag='0' and SupplierId='" + SqlText(entity.SupplierId) + "' " + branchStr;
            var unapprovedSheets = SupSettleBiz.Proxy.ListByParams(param);
            if (unapprovedSheets.Count > 0)
            {
                // Only the first unapproved sheet's Id is shown in the message, even if several
                // exist.
                result.Msg = string.Format("此供应商存在未审核的单据{0}，请处理后才能进行下次结算。", unapprovedSheets.First().Id);
                return result;
            }

            result.Status = 1;
            return result;
        }


        /// <summary>
        /// Fills the second page of a new settlement with the supplier's sale way, settle mode,
        /// settle-day label and a suggested pay date, and returns them with the entity.
        /// </summary>
        [HttpPost]
        public object Page2Data(SupSettle entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            DateTime lastPayDate = DateTime.MinValue;
            lastPayDate = SupSettleBiz.Proxy.GetLastPayDate(BaseUtil.VarToStr(entity.SupplierId, ""));
            // DateTime.MinValue is treated as "no earlier settlement", and then LastPayDate stays
            // unset.
            if (lastPayDate != DateTime.MinValue)
            {
                entity.LastPayDate = lastPayDate.ToShortDateString();
            }

            Supplier supplier = SupplierBiz.Proxy.Load(entity.SupplierId);
            entity.SellWay = supplier.SaleWayName;
            entity.SettleFlag = supplier.SettleFlagName;
            // The suggested pay date starts as yesterday, with the time removed by formatting to
            // yyyy-MM-dd and parsing back.
            entity.PayDate = BaseUtil.VarToDate(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));//默认结算日期等于昨天
            switch (supplier.SettleFlag)
            {
                // Settle mode "1" counts a number of days from the last pay date; for example, a
                // last pay date on the 10th with 30 settle days gives a settle date 30 days after
                // the 10th.
                case "1":
                    entity.LblSettleDay = "结算天数";
                    entity.SettleDay = BaseUtil.VarToStr(supplier.SettleDays);
                    if (!String.IsNullOrEmpty(entity.LastPayDate) && supplier.SettleDays > 0)
                    {
                        DateTime settleDate = lastPayDate.Date.AddDays(supplier.SettleDays);
                        if (DateUtil.Compare(TimeType.Day, settleDate, DateTime.Today) > 0 && entity.PayDate < BaseUtil.VarToDate("2000-01-01"))
                        {
                            entity.PayDate = BaseUtil.VarToDate(settleDate.ToShortDateString());//时间
                        }
                    }

                    break;
                // Settle mode "2" uses a fixed day of the month in the month after the last pay
                // date.
                case "2":
                    entity.LblSettleDay = "结账日";
                    entity.SettleDay = BaseUtil.VarToStr(supplier.SettleDay);
                    if (!String.IsNullOrEmpty(entity.LastPayDate) && supplier.SettleDay > 0)
                    {
                        // Only the year and month of one month after the last pay date are used.
                        DateTime monthAfterLastPay = lastPayDate.Date.AddMonths(1);
                        int daysInSettleMonth = DateTime.DaysInMonth(monthAfterLastPay.Year, monthAfterLastPay.Month);
                        // The settle day is clamped to the length of that month: a SettleDay of 31
                        // after a last pay date in January gives February, so day 28 or 29 is used
                        // instead of an invalid date.
                        int settleDay = supplier.SettleDay > daysInSettleMonth ? daysInSettleMonth : supplier.SettleDay;
                        DateTime settleDate = new DateTime(monthAfterLastPay.Year, monthAfterLastPay.Month, settleDay);
                        if (DateUtil.Compare(TimeType.Day, settleDate, DateTime.Today) > 0 && entity.PayDate < BaseUtil.VarToDate("2000-01-01"))
                        {
                            entity.PayDate = BaseUtil.VarToDate(settleDate.ToShortDateString());//时间
                        }
                    }
                    break;
                // Any other settle mode shows no settle-day label or value.
                default:
                    entity.LblSettleDay = "";
                    entity.SettleDay = "";
                    break;
            }


            result.Status = 1;
            return new { result, entity };
        }


        /// <summary>
        /// Checks the chosen pay date and that the supplier has open account items up to that date
        /// in the chosen branch before details are loaded.
        /// </summary>
        [HttpPost]
        public object HasSupplierAccount(SupSettle entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;

            // Dates before 1900-01-02 count as not filled in, which catches a default DateTime
            // value.
            if (entity.PayDate < Convert.ToDateTime("1900-01-02"))
            {
                result.Msg = "本次结算日期不能为空";
                return result;
            }

            if (DateUtil.Compare(TimeType.Day, BaseUtil.VarToDate(entity.PayDate), DateTime.Today) < 0)
            {
                result.Msg = "本次结算日期不能大于今天";
                return result;
            }
            // The supplier id is decoded with DecodeKeyAsStr here, and the pay date is passed as
            // yyyy-MM-dd text.
            DataTable dt = SupSheetStatusBiz.Proxy.ListBySupplierId(BaseUtil.DecodeKeyAsStr(entity.SupplierId), Sess.User.ID, entity.BranchId, entity.PayDate.ToString("yyyy-MM-dd"));
            if (dt.Rows.Count == 0)
            {
                result.Msg = "此供应商与所选机构没有账款信息或未对账，或往来账已平衡。";
                return result;
            }
            result.Status = 1;
            return result;
        }


      
        /// <summary>
        /// Loads the grid limited to the chosen branch and pay date (status "0").
        /// </summary>
        [HttpPost]
        public object AddDetails(SupSettle entity)
        {
           
            return GetDetails(entity,"0");
        }

        /// <summary>
        /// Loads the grid for all branches and dates (status "1"), passing nulls to the status
        /// query.
        /// </summary>
        [HttpPost]
        public object AddDetailsInfo(SupSettle entity)
        {
            return GetDetails(entity, "1");

        }

        /// <summary>
        /// Turns each SupSheetStatusBiz row into a grid row and also copies the supplier's bank and
        /// tax details onto the entity. Status "0" filters by branch and pay date, and any other
        /// value fetches every open item.
        /// </summary>
        [HttpPost]
        public object GetDetails(SupSettle entity,string status)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            DataTable dt = GetTable();
            DataTable dtStatus = new DataTable();
            if (status == "0")
            {
                dtStatus = SupSheetStatusBiz.Proxy.ListBySupplierId(entity.SupplierId, Sess.User.ID, entity.BranchId, entity.PayDate.ToString("yyyy-MM-dd"));
            }
            else
            {
                dtStatus = SupSheetStatusBiz.Proxy.ListBySupplierId(entity.SupplierId, Sess.User.ID, null, null);

            }
            foreach (DataRow r in dtStatus.Rows)
            {
                DataRow dr = dt.NewRow();
                dr["VoucherId"] = r["SheetId"];
                // The first two letters of the voucher id pick the sheet type name and which Biz
                // method supplies its amount; SS rows and unknown prefixes get no VoucherAmount.
                if (!String.IsNullOrEmpty(r["SheetId"].ToString()))
                {
                    switch (BaseUtil.VarToStr(r["SheetId"]).Substring(0, 2))
                    {
                        //供应商费用单
                        case "SF":
                            dr["SheetTypeName"] = "供应商费用单";
                            dr["VoucherAmount"] = SupSettleBiz.Proxy.GetSupExpense(dr["VoucherId"].ToString());
                            break;

                        //预付款单
                        case "SY":
                            dr["SheetTypeName"] = "供应商预付款单";
                            dr["VoucherAmount"] = SupSettleBiz.Proxy.GetSupPay(dr["VoucherId"].ToString());
                            break;

                        // 对账单
                        case "SD":
                            dr["SheetTypeName"] = "供应商对账单";
                            dr["VoucherAmount"] = SupSettleBiz.Proxy.GetSupStatementPay(dr["VoucherId"].ToString());
                            break;

                        // 结算单
                        case "SS":
                            dr["SheetTypeName"] = "供应商结算单";
                            break;
                        case "PI":

                            dr["SheetTypeName"] = "验收入库单";
                            dr["VoucherAmount"] = SupSettleBiz.Proxy.GetReceivingPay(dr["VoucherId"].ToString());
                            break;

                        case "RO":
                            dr["SheetTypeName"] = "采购退货单";
                            dr["VoucherAmount"] = SupSettleBiz.Proxy.GetReturningPay(dr["VoucherId"].ToString());
                            break;

                        case "PM":
                            dr["SheetTypeName"] = "促销补差单";
                            dr["VoucherAmount"] = SupSettleBiz.Proxy.GetPromotionMarginPay(dr["VoucherId"].ToString());
                            break;

                        case "KJ":
                            dr["SheetTypeName"] = "采购成本调整单";
                            dr["VoucherAmount"] = SupSettleBiz.Proxy.GetReceivingCostAdjustPay(dr["VoucherId"].ToString());
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // A row with no voucher id is the opening balance, and its amount is the row's
                    // own SheetAmt.
                    dr["SheetTypeName"] = "期初账款";
                    dr["VoucherAmount"] = r["SheetAmt"].ToString();
                }
                dr["BranchId"] = r["SupSettleEntryBranchId"];
                dr["BranchName"] = r["BranchName"];
                dr["RPFlag"] = r["RPFlag"];
                // RPFlag 1 marks a receivable, and every other value marks a payable.
                dr["RPFlagName"] = BaseUtil.VarToInt(r["RPFlag"]) == 1 ? " 应收款" : "应付款";
                // Outstanding amount is SheetAmt minus PaidAmt; for example, 1000 billed with 300
                // already paid leaves 700.
                dr["NotPaidAmt"] = (BaseUtil.VarToDecimal(r["SheetAmt"]) - BaseUtil.VarToDecimal(r["PaidAmt"]));
                dr["SheetAmt"] = r["SheetAmt"];
                dr["PaidAmt"] = r["PaidAmt"];
                dr["OriOperDate"] = r["OriOperDate"];
                // When the system value AccountSheetAmtEqualPayAmt is "1", the payment column is
                // prefilled with the outstanding amount; otherwise it is left empty for the user
                // to fill in.
                if (MiscBiz.Proxy.GetSystemValue("AccountSheetAmtEqualPayAmt", "0") == "1")
                    dr["PayAmt"] = (BaseUtil.VarToDecimal(r["SheetAmt"]) - BaseUtil.VarToDecimal(r["PaidAmt"]));

                dr["SmallAmt"] = "0.00";

                // DBNull pay dates become null instead of being parsed.
                if (r["PayDate"] == DBNull.Value)
                {
                    dr["PayDate"] = null;
                }
                else
                {
                    dr["PayDate"] = BaseUtil.VarToDate(r["PayDate"]);
                }

                dr["Memo"] = r["BMemo"];

                dt.Rows.Add(dr);
            }
            Supplier supplier = SupplierBiz.Proxy.Load(entity.SupplierId);
            if (supplier != null)
            {
                entity.AccountNo = supplier.AccountNo;
                entity.Addr = BaseUtil.VarToStr(supplier.Addr);
                entity.Bank = BaseUtil.VarToStr(supplier.Bank);
                entity.CashBankHolder = BaseUtil.VarToStr(supplier.CashBankHolder);
                entity.TaxNo = BaseUtil.VarToStr(supplier.TaxNo);
            }

            result.Status = 1;
            return new { result, entity, table = dt };
        }


        /// <summary>
        /// Columns added by name alone are string columns, so the decimal and date values written
        /// into them are kept as text; the rows built in GetDetails depend on these exact column
        /// names.
        /// </summary>
        protected DataTable GetTable()
        {
            return new DataTable() { Columns = { "FlowId", "VoucherId", "SheetTypeName", "VoucherAmount", "BranchId", "BranchName", "RPFlag", "RPFlagName", "NotPaidAmt", "SheetAmt", "PaidAmt", "PayAmt", "SmallAmt", "PayDate", "OriOperDate", "Memo" } };
        }



        /// <summary>
        /// Saves a settlement posted from the page, returning the result together with the entity,
        /// which holds its new Id when it is new.
        /// </summary>
        [HttpPost]
        public object SaveEntity(SupSettle entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            // Lines with a zero payment (equal to 0 to 4 decimals) are dropped unless their sheet
            // amount is also zero, so zero-amount lines such as balanced items survive.
            entity.Details.RemoveAll((t) => { return BaseUtil.Dequal(t.PayAmt, 0, 4) && !BaseUtil.Dequal(t.SheetAmt, 0, 4); });
            if (!entity.Details.Any())
            {
                result.Msg = "请至少填写一笔实付金额。";
                return result;
            }
            double sheetAmt = 0;//对应结算单表头的SheetAmt
            foreach (var d in entity.Details)
            {
                // The header total is the sum of payment plus small amount on each line; for
                // example, lines of 100 + 0.5 and 50 + 0 give 150.5.
                sheetAmt += (d.PayAmt) + (d.SmallAmt);
            }
            entity.SheetAmt = sheetAmt;
            if (entity.IsNewEntity)
            {
                string t1 = string.Empty;
                string tableName = string.Empty;//要判断红冲状态的情况：1.收 ReceivingNote 2.退Returning
                string errmsg = string.Empty;
                foreach (var settleEntry in entity.Details)
                {
                    if (!string.IsNullOrEmpty(settleEntry.VoucherId))
                    {
                        // Voucher prefixes PI and RO map to the ReceivingNote and Returning tables
                        // for the reversal-state check, and the loop stops at the first voucher
                        // that has been reversed.
                        t1 = settleEntry.VoucherId.Substring(0, 2).ToUpper();
                        if (t1 == "PI")
                        {
                            tableName = "ReceivingNote";
                        }
                        else if (t1 == "RO")
                        {
                            tableName = "Returning";
                        }
                        //根据业务类型进行红冲状态的判断，已被红冲的单据不能结算
                        if (SheetBiz.Proxy.Check_VoucherRedStateFlag(tableName, settleEntry.VoucherId))
                        {
                            errmsg = "结算失败:单据[" + settleEntry.VoucherId + "]已被红冲,不能结算.";
                            break;
                        }
                    }
                }
                if (!String.IsNullOrEmpty(errmsg))
                {
                    result.Msg = errmsg;
                    return result;
                }
                // A new sheet gets its number from GetSheetNo with prefix SS for the user's organ
                // only after all checks pass.
                entity.Id = MiscBiz.Proxy.GetSheetNo("SS", Sess.User.OrganNo);
                entity.Type = "SS";
                entity.RedState = "0";
            }
            // The settle date is taken from the chosen pay date, and the bank and tax fields are
            // reloaded from the supplier on every save.
            entity.SettleDate = entity.PayDate;
            entity.PayWay = SalesTicketBiz.Proxy.getPayWay();
            Supplier supplier = SupplierBiz.Proxy.Load(entity.SupplierId);
            entity.AccountNo = BaseUtil.VarToStr(supplier.AccountNo);
            entity.Addr = BaseUtil.VarToStr(supplier.Addr);
            entity.Bank = BaseUtil.VarToStr(supplier.Bank);
            entity.CashBankHolder = BaseUtil.VarToStr(supplier.CashBankHolder);
            entity.TaxNo = BaseUtil.VarToStr(supplier.TaxNo);
            
            result.Status = 1;
            // Insert errors are not rethrown: Status goes back to 0 and the exception message is
            // returned to the page.
            try
            {
                var svc = WebGlobal.CreateSvcClient(typeof(SupSettle));
                svc.Insert(entity);
            }
            catch (Exception ex)
            {
                result.Status = 0;
                result.Msg = ex.Message;
            }
            return new { result = result, entity = entity };


        }

        /// <summary>
        /// Same unapproved-sheet check as HasSheetList but without a branch filter, followed by a
        /// check that the supplier has any open items at all.
        /// </summary>
        [HttpPost]
        public ObjResult HasSheetListInfo(SupSettle entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            string supplierId = entity.SupplierId;
            EntityParams param = new EntityParams();
            param.SqlFilter = " 1=1 and ApproveFlag='0' and SupplierId='" + SqlText(supplierId) + "' ";
            int count = SupSettleBiz.Proxy.ListByParams(param).Count;
            if (count > 0)
            {
                result.Msg = "此供应商存在未审核的单据，请处理后才能进行下次结算。";
                return result;
            }

            DataTable dt = SupSheetStatusBiz.Proxy.ListBySupplierId(supplierId, Sess.User.ID, null, null);
            if (dt.Rows.Count == 0)
            {
                result.Msg = "供应商没有账款信息或未对账,或往来账已平衡。";
                return result;
            }
            result.Status = 1;
            return result;
        }

        protected override void OnLoadEntity(SupSettle entity)
        {

        }

        /// <summary>
        /// The page receives only payment types whose FlagStr is "1" or "2", plus the
        /// AccountSheetAmtEqualPayAmt setting value.
        /// </summary>
        protected override object OnLoadPage(SupSettle entity)
        {
            var payTypes = PaymentBiz.Proxy.getAllPayment().Where(c => (c.FlagStr == ("1") || c.FlagStr == ("2"))).ToList();
            return new { payTypes = payTypes, ssPayAmtModel.Value };
        }

        [HttpPost]
        protected override ObjResult OnValidate(SupSettle entity)
        {
            var r = new ObjResult() { Status = (0), Msg = ("") };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                r.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return r;
            }

            // The first check counts the lines that the removal below will keep (nonzero payment
            // or zero sheet amount), so both checks fail on the same input; the removal then
            // changes entity.Details in place before saving.
            if (entity.Details.Where(c => (!BaseUtil.Dequal(c.PayAmt, 0, 4) || BaseUtil.Dequal(c.SheetAmt, 0, 4))).Count() == 0)
            {
                r.Msg = "请至少填写一笔实付金额。";
                return r;
            }
            entity.Details.RemoveAll((t) => { return BaseUtil.Dequal(t.PayAmt, 0, 4) && !BaseUtil.Dequal(t.SheetAmt, 0, 4); });
            if (!entity.Details.Any())
            {
                r.Msg = "请至少填写一笔实付金额。";
                return r;
            }
            r.Status = 1;
            return r;
        }

        /// <summary>
        /// Base-class save path: same total as SaveEntity, but the settle date is set to today
        /// instead of the pay date.
        /// </summary>
        protected override void OnSaveEntity(SupSettle entity)
        {
            double sheetAmt = 0;//对应结算单表头的SheetAmt
            foreach (var d in entity.Details)
            {
                sheetAmt += (d.PayAmt) + (d.SmallAmt);
            }
            entity.SheetAmt = sheetAmt;
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("SS", Sess.User.OrganNo);
                entity.Type = "SS";
                entity.RedState = "0";
            }
            entity.SettleDate = System.DateTime.Now.Date;
        }

        /// <summary>
        /// Approval passes nulls for the reversal sheet and the original, which separates it from
        /// the reversal call in OnReverse.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            var r = new ObjResult() { Status = (0), Msg = ("") };
            SupSettleBiz.Proxy.Approve(id, Sess.User.ID, null, null);
            r.Status = 1;
            return r;
        }

        /// <summary>
        /// Reverses an approved settlement by creating a negated copy and passing it with the
        /// original to Approve; RedState "1" blocks a second reversal.
        /// </summary>
        protected override ObjResult OnReverse(string id)
        {
            var r = new ObjResult();
            var entity = SupSettleBiz.Proxy.Load(id);
            if (entity.RedState != "1")
            {
                var newOrder = CopyEntity(entity, true);
                SupSettleBiz.Proxy.Approve(id, Sess.User.ID, newOrder, entity);
                r.Msg = "红冲成功,产生红冲单据[" + newOrder.Id + "])";
            }
            else
            {
                r.Msg = "此单已被红冲,不能多次红冲！";
                return r;
            }
            r.Status = 1;
            return r;
        }

        /// <summary>
        /// Builds a new SS sheet from an old one with a fresh number, the current user and
        /// unapproved state. With isRedFlag, all amounts are negated, the memo marks it as a
        /// reversal, RedState is "2" and RedSheetId points to the old sheet.
        /// </summary>
        private SupSettle CopyEntity(SupSettle old, bool isRedFlag)
        {
            // A sheet with RedState "2" is itself a reversal, and in a plain copy its memos are
            // cleared instead of copied.
            bool isRedView = old.RedState == "2";
            SupSettle newItem = new SupSettle()
            {
                Id = MiscBiz.Proxy.GetSheetNo("SS", Sess.User.OrganNo),
                Type = old.Type,
                SupplierId = old.SupplierId,
                SheetAmt = isRedFlag ? -old.SheetAmt : old.SheetAmt,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : (isRedView ? "" : old.Memo),
                PayWay = old.PayWay,
                SettleDate = old.SettleDate,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null,
            };
            foreach (var oldItem in old.Details)
            {
                // Each entry is attached to the new sheet's Id and keeps its sequence, voucher and
                // branch; for a reversal, a line paid 200 becomes -200.
                SupSettleEntry newItemEntry = new SupSettleEntry()
                {
                    SheetId = newItem.Id,
                    Sequence = oldItem.Sequence,
                    RPFlag = oldItem.RPFlag,
                    VoucherId = oldItem.VoucherId,
                    SheetAmt = isRedFlag ? -oldItem.SheetAmt : oldItem.SheetAmt,
                    PaidAmt = isRedFlag ? -oldItem.PaidAmt : oldItem.PaidAmt,
                    PayAmt = isRedFlag ? -oldItem.PayAmt : oldItem.PayAmt,
                    PayDate = oldItem.PayDate,
                    Discount = oldItem.Discount,
                    SmallAmt = isRedFlag ? -oldItem.SmallAmt : oldItem.SmallAmt,
                    BranchName = oldItem.BranchName,
                    BranchId = oldItem.BranchId,
                    Memo = isRedFlag ? "红冲单" + string.Format("(被红冲单据编号[{0}])", old.Id) : (isRedView ? "" : oldItem.Memo),
                };
                newItem.Details.Add(newItemEntry);

            }
            return newItem;
        }

        /// <summary>
        /// Doubles single quotes so that the value can sit inside a quoted SQL literal; null stays
        /// null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// These settings are loaded by field initializers when the controller is created, so
        /// Sess.User must already be available then, and they are keyed by the user's organ.
        /// </summary>
        private SysSetting ssAccountSettleMode = PelmeRa.Bll.SysSettingBiz.Proxy.LoadByKey("AccountSupplierSettlementByBranchAndDate", Sess.User.OrganNo);
        private SysSetting ssPayAmtModel = PelmeRa.Bll.SysSettingBiz.Proxy.LoadByKey("AccountSheetAmtEqualPayAmt", Sess.User.OrganNo);
    }

}
