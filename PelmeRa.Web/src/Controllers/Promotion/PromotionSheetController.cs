/*
 * Serves the promotion sheet pages on top of the generic SheetPageController. It supplies the list
 * page options, turns a JSON filter object into a SQL WHERE string, fetches a page of sheets and
 * clears EffectFlag on any that are unapproved or outside their date range. It also exposes an
 * endpoint that stops an active sheet and copies it inside one transaction. LoadEntity maps one
 * sheet's DataTable row onto a PromotionM. The code reads the current operator from the inherited
 * user and Sess.User members.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using ElleRio;
using Aspose.Cells;
using ZalvoRa.Core;
using PelmeRa.Web.Models;
using PelmeRa.Bll.DictTable;

namespace PelmeRa.Web.Controllers.Promotion
{
    /// <summary>
    /// 促销单
    /// </summary>
    public partial class PromotionSheetController : SheetPageController<PromotionM>
    {
        protected override string GetFuncId()
        {
            return "0311";
        }

        protected override object OnLoadListPage()
        {
            // Gives the list page the EffectFlag dictionary entries and the operator's default
            // query day range.
            return new
            { 

                activaryType = DictTableBiz.Proxy.GetDict("EffectFlag", "1=1"),
                queryDaysBegin = user.SheetQueryDaysBegin,
                queryDaysEnd = user.SheetQueryDaysEnd 
            };
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a '...' SQL literal, for example
            // O'Brien becomes O''Brien; null becomes an empty string.
            return (value ?? "").Replace("'", "''");
        }

        protected override string OnSqlFilter(object obj)
        {
            // Starts from " 1=1 " so each clause appended below can begin with "and" whether or
            // not an earlier clause exists.
            string sqlWhere = " 1=1 ";
            if (obj != null)
            {
                // Date bounds are gathered during the loop and applied after it, because the
                // OperDate range needs both ends before it can be added.
                string operDateFrom = "";
                string operDateTo = "";
                string beginDateTo = "";
                string endDateTo = "";
                // obj must be a JObject, since any other type throws InvalidCastException at this
                // cast.
                foreach (var pair in (JObject)obj)
                {
                    switch (pair.Key)
                    {
                        case "OperDateFrom":
                            operDateFrom = pair.Value.ToString();
                            break;
                        case "OperDateTo":
                            operDateTo = pair.Value.ToString();
                            break;
                        // The BeginDateFrom key is stored in beginDateTo, and it is applied after
                        // the loop as a lower bound, a.BeginDate >= value.
                        case "BeginDateFrom":
                            beginDateTo = pair.Value.ToString();
                            break;
                        case "EndDateTo":
                            endDateTo = pair.Value.ToString();
                            break;
                        case "Id":
                            SqlUtil.AndQDoubleLike(ref sqlWhere, "a.Id", BaseUtil.VarToStr(pair.Value));
                            break;
                        case "ActivityName":
                            SqlUtil.AndQDoubleLike(ref sqlWhere, "a.ActivityName", BaseUtil.VarToStr(pair.Value));
                            break;
                        case "OperId":
                            SqlUtil.AndQSame(ref sqlWhere, "a.OperId", BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(pair.Value)));
                            break;
                        case "ApproveFlag":
                            SqlUtil.AndQSame(ref sqlWhere, "a.ApproveFlag", BaseUtil.VarToStr(pair.Value));
                            break;
                        case "PromotionModel":
                            // A value of "0" adds no PromotionModel condition.
                            if (pair.Value.ToString() != "0")
                                SqlUtil.AndQSame(ref sqlWhere, "a.PromotionModel", BaseUtil.VarToStr(pair.Value));
                            break;
                        case "SheetStates":
                            // "3" keeps sheets in effect today, "2" keeps sheets not yet effective
                            // or not yet started, and "1" keeps effective sheets that have already
                            // ended; any other value adds nothing. Today is written as
                            // DateTime.ToString() text in the current culture.
                            if (BaseUtil.VarToStr(pair.Value) == "3")
                            {
                                sqlWhere += " and a.EffectFlag = '1' and a.BeginDate <= '" + DateTime.Today.ToString() + "' and a.EndDate >= '" + DateTime.Today.ToString() + "' ";
                            }
                            else if (BaseUtil.VarToStr(pair.Value) == "2")
                            {
                                sqlWhere += " and (a.EffectFlag = '0' or (a.EffectFlag = '1' and a.BeginDate > '" + DateTime.Today.ToString() + "'))";
                            }
                            else if (BaseUtil.VarToStr(pair.Value) == "1")
                            {
                                sqlWhere += " and a.EffectFlag = '1' and a.EndDate < '" + DateTime.Today.ToString() + "' ";
                            }
                            break;
                        case "BranchId":
                            if (!string.IsNullOrEmpty(BaseUtil.VarToStr(pair.Value)))
                            {
                                // Wrapping the id in commas makes charindex match only a whole id,
                                // so "002" matches ",001,002," but not ",0021,". Sheets with a
                                // NULL BranchId match every branch.
                                sqlWhere += string.Format("and  (charindex(','+rtrim(ltrim('{0}'))+',',a.BranchId) > 0  or a.BranchId is NULL)", SqlText(BaseUtil.VarToStr(pair.Value)));
                            }
                            break;
                        case "ItemId":
                            // Keeps only sheets that have a PromotionEntry line for the given
                            // item.
                            sqlWhere += " and a.Id in(SELECT SheetId FROM PromotionEntry where ItemId='" + SqlText(BaseUtil.VarToStr(pair.Value)) + "')";
                            break;
                        default:
                            // Unlisted keys become a column name "a.<key>", so only keys made of
                            // letters, digits and underscores are used; any other key is ignored.
                            if (pair.Key.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                                SqlUtil.AndQDoubleLike(ref sqlWhere, "a." + pair.Key, BaseUtil.VarToStr(pair.Value));
                            break;
                    }
                }

                // The OperDate range is added only when both ends are given, and one bound alone
                // is ignored.
                if ((!BaseUtil.IsEmpty(operDateFrom)) && (!BaseUtil.IsEmpty(operDateTo)))
                    SqlUtil.AndQDate(ref sqlWhere, "a.operDate", operDateFrom, operDateTo);
                if (!string.IsNullOrEmpty(beginDateTo))
                    sqlWhere += " and a.BeginDate >= '" + SqlText(beginDateTo) + "' ";
                if (!string.IsNullOrEmpty(endDateTo))
                    sqlWhere += " and a.EndDate <= '" + SqlText(endDateTo) + "' ";
            }
            return sqlWhere;
        }

        protected override object OnGetData(EntityParams ps)
        {
            // Starts as an empty list, so a failed fetch is logged and an empty list is returned
            // rather than an exception.
            var ops = new List<PromotionM>();
            try
            {
                ops = PromotionMBiz.Proxy.GetPromotionInfo( ps.PagerInfo, ps.SqlFilter, user.ID);
                foreach (var item in ops)
                {
                    // EffectFlag is recomputed for display. It becomes false when the sheet is
                    // unapproved or when today falls outside BeginDate..EndDate, and otherwise
                    // keeps the stored value. For example, a sheet whose EndDate was yesterday is
                    // shown with EffectFlag false.
                    if (item.ApproveFlag == false)
                    {
                        item.EffectFlag = false;
                        continue;
                    }
                    if (item.EndDate >= DateTime.Now.Date && item.BeginDate <= DateTime.Today)
                    {
                        continue;
                    }
                    else
                    {
                        item.EffectFlag = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Share.ExecLog("OnGetData", ex.Message);
            }
            return ops;
        }

        [System.Web.Http.HttpGet]
        public ObjResult ChangePromotion(string sheetId)
        {
            ObjResult result = new ObjResult();
            bool canChange = true;
            try
            {
                PromotionM promotionM = PromotionMBiz.Proxy.Load(sheetId);
                if (promotionM.ApproveFlag == false)
                {
                    canChange = false;
                    result.Msg = "该促销单未审核";
                }
                if (canChange)
                {
                    // Uses the same in-effect rule as OnGetData: the sheet must be effective, and
                    // today must lie between BeginDate and EndDate inclusive.
                    if (promotionM.EffectFlag == false || promotionM.EndDate < DateTime.Now.Date || promotionM.BeginDate > DateTime.Today)
                    {
                        canChange = false;
                        result.Msg = "该促销单未生效";
                    }
                }
                if (canChange)
                {
                    // A sheet that already has a promotion termination sheet is not stopped and
                    // copied again.
                    if (PromotionCancelBiz.Proxy.IsExistByVoucherId(sheetId))
                    {
                        canChange = false;
                        result.Msg = "该促销单已存在促销终止单";
                    }
                }
                if (canChange)
                {
                    // Stop and copy run in one transaction, so a Copy that throws also undoes the
                    // stop; the result then carries the exception message with Status unset.
                    using (var scope = new System.Transactions.TransactionScope())
                    {
                    PromotionCancelBiz.Proxy.OneStepStop(sheetId, Sess.User.OrganNo, Sess.User.ID, Sess.User.OperBranchId);
                    PromotionMBiz.Proxy.Copy(sheetId, Sess.User.OrganNo, Sess.User.ID, Sess.User.OperBranchId);
                    // Without Complete, disposing the scope rolls back both the stop and the copy.
                    scope.Complete();
                    }
                    result.Status = 1;
                }
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
            }
            return result;
        }

        protected override PromotionM LoadEntity(string id)
        {
            // Every field below is read from the first row of this table, either directly or
            // through the Set* and set* helpers.
            DataTable t = PromotionMBiz.Proxy.GetPromotionInfoById(id);

            PromotionM Promotion = new PromotionM();
            Promotion.Id = SetSheedId(t);
            Promotion.OperId = t.Rows.Count > 0 ? t.Rows[0]["OperId"].ToString().Trim() : "";
            Promotion.OperName = SetOperName(t);

            Promotion.BranchId = SetBranchId(t);
            if (!string.IsNullOrEmpty(Promotion.BranchId))
            {
                // The stored branch list is comma separated, and GetBranchNames is given it with
                // semicolons instead.
                Promotion.BranchName = BranchBiz.Proxy.GetBranchNames(Promotion.BranchId.Replace(",", ";"));
            }
            Promotion.VipClsId = SetVipClsId(t);
            // Outer semicolons are trimmed before splitting, so ";01;02;" yields the ids "01" and
            // "02" with no empty entries.
            Promotion.VipClsName = CommonBiz.Proxy.GetPickNamesByIds3("VipCls", "Name", Promotion.VipClsId.Trim(';').Split(';'));
            Promotion.BeginDate = Convert.ToDateTime(SetBeginDate(t));
            Promotion.EndDate = Convert.ToDateTime(SetEndDate(t));

            Promotion.WeekdayStr = SetWeekDayChecks(t);

            Promotion.BeginTime = SetBeginTime(t);
            Promotion.EndTime = SetEndTime(t);
            Promotion.OperDate = Convert.ToDateTime(t.Rows[0]["OperDate"]);
            Promotion.Memo = SetMemo(t);

            Promotion.VipDiscountFlag = SetVipDiscountFlag(t);
            Promotion.PromotionModel = SetPromotionMode(t);
            Promotion.PromotionFun = SetPromotionFun(t);

            Promotion.ApproveDate = Convert.ToDateTime(setApproveDate(t).ToString());
            Promotion.ApproveOper = t.Rows.Count > 0 ? t.Rows[0]["ApproveOper"].ToString().Trim() : "";

            Promotion.ApproveOperName = setApproveOperName(t);
            Promotion.ActivityName = SetActivityName(t);
            Promotion.BranchFlag = BaseUtil.VarToStr(t.Rows[0]["BranchFlag"]);
            if (t.Rows.Count > 0)
            {
                Promotion.PromotionFlag = t.Rows[0]["PromotionFlag"].ToString();
            }
            else
            {
                Promotion.PromotionFlag = "0";
            }
            // ApproveFlag is true only when the column text is exactly "1".
            Promotion.ApproveFlag = t.Rows[0]["ApproveFlag"].ToString() == "1";
            Promotion.ShresholdAmt = BaseUtil.VarToFloat(t.Rows[0]["ShresholdAmt"].ToString());
            Promotion.Discount = BaseUtil.VarToFloat(t.Rows[0]["Discount"].ToString());
            Promotion.FoldedFlag = SetFoldedFlag(t);
            // 促销方案参数
            Promotion.PromotionAmtFlag = BaseUtil.VarToStr(t.Rows[0]["PromotionAmtFlag"].ToString(), "0");
            Promotion.ProfitAmt = BaseUtil.VarToFloat(t.Rows[0]["ProfitAmt"].ToString());
            Promotion.MultiplicateFlag = BaseUtil.VarToStr(t.Rows[0]["MultiplicateFlag"].ToString(), "0");

            Promotion.PresentFlag = BaseUtil.VarToStr(t.Rows[0]["PresentFlag"].ToString(), "0");
            Promotion.PresentChooseNum = BaseUtil.VarToStr(t.Rows[0]["PresentChooseNum"].ToString(), "");
            // When PresentFlag is "1", the choose count is cleared whatever the column held.
            if (Promotion.PresentFlag == "1")
            {
                Promotion.PresentChooseNum = "";
            }
            Promotion.PromotionWay = BaseUtil.VarToStr(t.Rows[0]["PromotionWay"].ToString());
            Promotion.PromotionWayStr = t.Rows[0]["PromotionWayStr"].ToString();
            // The raw column text replaces the ActivityName set earlier by SetActivityName.
            Promotion.ActivityName = t.Rows[0]["ActivityName"].ToString();

            //会员生日
            if (t.Rows.Count == 0 || t.Rows[0]["VipBirthdayFlag"].ToString() == "0")
            {
                Promotion.VipBirthdayFlag = "0";
                Promotion.VipBirthdayFlag1 = "1";
            }
            else
            {
                Promotion.VipBirthdayFlag = "1";
                Promotion.VipBirthdayFlag1 = t.Rows[0]["VipBirthdayFlag"].ToString();
            }

            Promotion.PromotionDayFlag = BaseUtil.VarToStr(t.Rows[0]["PromotionDayFlag"]);

            Promotion.DiffItemNotCumuFlag = BaseUtil.VarToStr(t.Rows[0]["DiffItemNotCumuFlag"]);
            Promotion.PromotionIntegralFlag = BaseUtil.VarToStr(t.Rows[0]["PromotionIntegralFlag"]);
            Promotion.PromotionIntegralSet = BaseUtil.VarToFloat(t.Rows[0]["PromotionIntegralSet"]);
            Promotion.LimitedTimes = BaseUtil.VarToStr(t.Rows[0]["LimitedTimes"]);
            // The day list is loaded only when PromotionDayFlag is "1" and is joined with commas,
            // so rows 5 and 15 give "5,15"; otherwise PromotionDayStr is left unset.
            if (Promotion.PromotionDayFlag == "1")
            {
                DataTable dt = PromotionMBiz.Proxy.GetPromotionDaysById(BaseUtil.VarToStr(Promotion.Id));
                List<string> lit = new List<string>();
                foreach (DataRow row in dt.Rows)
                {
                    lit.Add(row["Day"].ToString());
                }
                Promotion.PromotionDayStr = string.Join(",", lit);
            }
            return Promotion;
        }

    }
}
