/*
 * Drives member settlement sheets. The list filter is built from posted JSON keys into a SQL
 * condition string with a bounded date range. OnGetDataByVipId refuses to continue while the
 * member has an unapproved settlement; otherwise it turns the member's credit lines into a grid of
 * outstanding amounts for the page. Validation drops lines that have credit but no payment, and
 * saving totals payment plus small amount and numbers new sheets "GZ". Reversal builds a negated
 * copy linked to the original and hands both to Approve.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Model.Retail;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Account
{
    public class VipSettleController : SheetPageController<VipSettle>
    {
        protected override string GetFuncId()
        {
            return "0914";
        }

        protected override string OnSqlFilter(object obj)
        {
            // Starting with " 1=1 " lets each SqlUtil call add its condition to a valid
            // expression.
            string sqlFilter = " 1=1 ";
            if (obj != null)
            {
                string operDateFrom = "";
                string operDateTo = "";
                // Date keys are only collected here and applied once after the loop. OperName
                // filters on OperId and VipName on VipId. Any other key is used only if it is
                // letters, digits and underscores, as a LIKE on that column of a.
                foreach (var json in (JObject)obj)
                {
                    if (json.Key == "OperDateFrom") { operDateFrom = json.Value.ToString(); }
                    else if (json.Key == "OperDateTo") { operDateTo = json.Value.ToString(); }
                    else if (json.Key == "Id") { SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(json.Value)); }
                    else if (json.Key == "OperName") { SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(json.Value)); }
                    else if (json.Key == "VipName") { SqlUtil.AndQSame(ref sqlFilter, "a.VipId", BaseUtil.VarToStr(json.Value)); }
                    else if (json.Key == "ApproveFlag") { SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(json.Value)); }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(json.Key, "^[A-Za-z0-9_]+$")) { SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + json.Key, BaseUtil.VarToStr(json.Value)); }
                }
                // A missing bound defaults to 2000-01-01 or to ten years after today, so a
                // one-sided range still gets both ends.
                DateTime operDateFromTmp = String.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                DateTime operDateToTmp = String.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
                // Only the date part is passed; time of day is dropped.
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", operDateFromTmp.ToString("yyyy-MM-dd"), operDateToTmp.ToString("yyyy-MM-dd"));
            }
            return sqlFilter;
        }

        protected override object OnLoadListPage()
        {
            // The list page's initial date range comes from the current user's settings.
            string OperDateBegin = user.SheetQueryDaysBegin;
            string OperDateEnd = user.SheetQueryDaysEnd;
            return new
            {
                OperDateBegin = OperDateBegin,
                OperDateEnd = OperDateEnd
            };
        }

        protected override void OnNewEntity(VipSettle entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        protected override void OnLoadEntity(VipSettle entity)
        {

        }

        protected override object OnLoadPage(VipSettle entity)
        {
            EntityParams mParams = new EntityParams();
            // Only payment ways with Flag '1' or '2' are offered.
            mParams.SqlFilter = " a.Flag in ('1','2') ";
            List<Payment> paymentList = PaymentBiz.Proxy.ListByParams(mParams);
            return new { paymentList = paymentList };
        }

        protected override ObjResult OnValidate(VipSettle entity)
        {
            ObjResult res = new ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                res.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return res;
            }
            if (entity.VipId == null)
            {
                res.Msg = "请选择客户！";
                return res;
            }
            if (entity.PayWay == null)
            {
                res.Msg = "请选择付款方式！";
                return res;
            }
            if (entity.Details.Count == 0)
            {
                res.Msg = "单据明细不能为空！";
                return res;
            }

            // A line counts as unpaid when PayAmt is zero but CreditAmt is not. If every line is
            // unpaid the sheet is rejected; otherwise those lines are removed. For example, lines
            // (pay 0, credit 50), (20, 50) and (0, 0) keep the last two.
            if (entity.Details.FindAll(t => BaseUtil.Dequal(t.PayAmt, 0) && !BaseUtil.Dequal(t.CreditAmt, 0)).Count == entity.Details.Count)
            {
                res.Msg = "请至少填写一笔实付金额！";
                return res;
            }
            entity.Details.RemoveAll(t => BaseUtil.Dequal(t.PayAmt, 0) && !BaseUtil.Dequal(t.CreditAmt, 0));
            if (!entity.Details.Any())
            {
                res.Msg = "请至少填写一笔实付金额！";
                return res;
            }
            res.Status = 1;
            return res;
        }

        protected override void OnSaveEntity(VipSettle entity)
        {
            double Amt = 0.0;
            foreach (VipSettleEntry es in entity.Details)
            {
                // For example, lines (pay 30, small 0.5) and (20, 0) give SettleAmt 50.5.
                Amt += es.PayAmt + es.SmallAmt;
            }
            entity.SettleAmt = Amt;

            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("GZ", Sess.User.OrganNo);
                entity.SheetType = "GZ";
                // RedState "0" marks an ordinary sheet; OnReverse uses "1" and CopyEntity writes
                // "2".
                entity.RedState = "0";
            }
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult res = new ObjResult() { Status = 0, Msg = "" };
            // Plain approval passes null for both entities; OnReverse passes the red copy and the
            // original.
            VipSettleBiz.Proxy.Approve(id, Sess.User.ID, null, null);
            res.Status = 1;
            return res;
        }

        /// <summary>
        /// 通过会员VipId获取该会员的未结账款信息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public Object OnGetDataByVipId(VipSettle entity)
        {
            ObjResult res = new ObjResult() { Status = 0, Msg = "" };
            string vipId = StrUtil.DelBracket(entity.VipId);//去掉前端生成代码
            EntityParams eParams = new EntityParams();
            // Single quotes are doubled because vipId is embedded in a SQL literal; a null vipId
            // becomes empty.
            eParams.SqlFilter = " 1=1 and ApproveFlag='0' and VipId='" + (vipId ?? "").Replace("'", "''") + "' ";
            List<VipSettle> getList = VipSettleBiz.Proxy.ListByParams(eParams);
            // The message names only the first unapproved sheet found.
            if (getList.Count > 0)
            {
                res.Msg = String.Format("此会员存在未审核的单据{0}，请处理后才能进行下次结算。", getList.First().Id);
                res.Status = 0;
                return new { result = res, entity = entity};
            }
            DataTable vipUnPaidList = VipCreditStatusBiz.Proxy.ListByVipId(vipId, Sess.User.ID);
            // An empty table stops with Status 0; a null table skips this check.
            if (vipUnPaidList != null && vipUnPaidList.Rows.Count == 0)
            {
                res.Msg = "会员没有账款信息,或往来账已平衡。";
                res.Status = 0;
                return new { result = res, entity = entity};
            }
            DataTable dt = new DataTable();
            dt = GetTable();
            foreach (DataRow row in VipCreditStatusBiz.Proxy.ListByVipId(vipId, Sess.User.ID).Rows)
            {
                DataRow newRow = dt.NewRow();
                newRow["VoucherId"] = row["SheetId"];
                // "+" rows are labelled retail sales and "-" rows returns; other flags leave the
                // name empty unless the opening-balance rule below applies.
                switch (BaseUtil.VarToStr(row["RPFlag"]))
                {
                    case "+":
                        newRow["SheetTypeName"] = "POS零售单";
                        break;
                    case "-":
                        newRow["SheetTypeName"] = "POS退货单";
                        break;
                }
                if (string.IsNullOrEmpty(row["SheetId"].ToString()) && row["SheetType"].ToString() == "期初账款")
                {
                    newRow["SheetTypeName"] = "期初账款";
                }
                newRow["BranchName"] = row["BranchName"];
                newRow["RPFlag"] = row["RPFlag"];
                // Any flag containing "+" is receivable; everything else is payable.
                newRow["RPFlagName"] = BaseUtil.VarToStr(row["RPFlag"]).Contains("+") ? " 应收款" : "应付款";
                // Outstanding is credit minus paid; for example 120 - 45 = 75.
                newRow["NotPaidAmt"] = BaseUtil.VarToFloat(row["CreditAmt"]) - BaseUtil.VarToFloat(row["PaidAmt"]);
                newRow["CreditAmt"] = row["CreditAmt"];
                newRow["PaidAmt"] = row["PaidAmt"];
                // When the setting is "1", PayAmt is prefilled with the outstanding amount;
                // otherwise the cell is left empty for the user to fill.
                if (MiscBiz.Proxy.GetSystemValue("AccountSheetAmtEqualPayAmt", "0") == "1")
                {
                    newRow["PayAmt"] = BaseUtil.VarToDecimal(row["CreditAmt"]) - BaseUtil.VarToDecimal(row["PaidAmt"]);
                }
                newRow["SmallAmt"] = "0.00";
                newRow["PayDate"] = row["PayDate"];

                dt.Rows.Add(newRow);
            }
            res.Status = 1;
            return new { result = res, entity = entity, SPmt = dt};
        }

        protected System.Data.DataTable GetTable()
        {
            // These column names must match the keys written in OnGetDataByVipId; FlowId is not
            // filled there.
            return new System.Data.DataTable
            {
                Columns = { "FlowId","VoucherId","SheetTypeName",
                    "BranchName","RPFlag","RPFlagName","NotPaidAmt",
                    "CreditAmt","PaidAmt",  "PayAmt","SmallAmt"  ,"PayDate" }
            };
        }

        protected override ObjResult OnReverse(string id)
        {
            ObjResult res = new ObjResult();
            VipSettle old = VipSettleBiz.Proxy.Load(id);
            // RedState "1" blocks a second reversal.
            if (old.RedState != "1")
            {
                // The copy, with amounts negated and RedSheetId pointing to the original, is
                // passed with the original to Approve.
                VipSettle newOld = CopyEntity(old, true);
                VipSettleBiz.Proxy.Approve(id, Sess.User.ID, newOld, old);
                res.Msg = "红冲成功,产生红冲单据[" + newOld.Id + "])";
            }
            else
            {
                res.Msg = "此单已被红冲,不能多次红冲！";
                return res;
            }
            res.Status = 1;
            return res;
        }

        private VipSettle CopyEntity(VipSettle old, bool isRedFlag)
        {
            // When the source is itself a red copy and is copied without negation, memos are
            // cleared.
            bool IsRedSaleFlag = old.RedState == "2";
            VipSettle _new = new VipSettle()
            {
                Id = MiscBiz.Proxy.GetSheetNo("GZ", Sess.User.OrganNo),
                SheetType = old.SheetType,
                VipId = old.VipId,
                SettleAmt = isRedFlag ? -old.SettleAmt : old.SettleAmt,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : IsRedSaleFlag ? "" : old.Memo,
                PayWay = old.PayWay,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null,
            };
            foreach (VipSettleEntry entry in old.Details)
            {
                VipSettleEntry newEntry = new VipSettleEntry()
                {
                    SheetId = _new.Id,
                    Sequence = entry.Sequence,
                    RPFlag = entry.RPFlag,
                    VoucherId = entry.VoucherId,
                    CreditAmt = isRedFlag ? -entry.CreditAmt : entry.CreditAmt,
                    PaidAmt = isRedFlag ? -entry.PaidAmt : entry.PaidAmt,
                    PayAmt = isRedFlag ? -entry.PayAmt : entry.PayAmt,
                    PayDate = entry.PayDate,
                    SmallAmt = isRedFlag ? -entry.SmallAmt : entry.SmallAmt,
                    BranchName = entry.BranchName,
                    Memo = isRedFlag ? "红冲单(被红冲单据编号[" + old.Id + "])" : IsRedSaleFlag ? "" : entry.Memo
                };
                _new.Details.Add(newEntry);
            }
            return _new;
        }


    }
}
