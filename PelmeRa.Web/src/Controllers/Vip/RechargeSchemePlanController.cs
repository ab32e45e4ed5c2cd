/*
 * Backs the recharge scheme plan sheet: it turns list-query JSON into SQL filter text, fills
 * display fields when a sheet is opened, checks and prepares a sheet before saving, approves it,
 * and returns scheme rows by id for the detail grid. Branch scope is kept in separate grant rows.
 * OnSaveEntity writes a single "*" row when BranchFlag is "0", or one row per listed branch for
 * any other non-empty flag. OnLoadEntity and OnLoadPage read those rows back to rebuild
 * BranchFlag, BranchId and branch names. On the page, branch and VIP class ids use ";" separators,
 * and when saved, branch ids use ",".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using PelmeRa.Model.Vip;
using PelmeRa.Bll.Vip;
using System.Data;

namespace PelmeRa.Web.Controllers.Vip
{
	public class RechargeSchemePlanController : SheetPageController<RechargeSchemePlan>
	{
		#region 初始化

		protected override string GetFuncId()
		{
			return "0626";
		}

		#endregion
        #region 加载列表

        protected override string OnSqlFilter(object obj)
        {
            // Starting with an always-true " 1 = 1 " lets every later condition be appended with a
            // leading "and", whichever key comes first.
            string sqlFilter = " 1 = 1 ";
            if (obj != null)
            {
                 // Date bounds are only collected inside the loop and applied once after it, so a
                 // missing bound can be given a default.
                 string beginDate="";
                 string endDate="";
                foreach (var item in (JObject)obj)
                {

                    if (item.Key == "OperDateFrom")
                    {
                        beginDate = item.Value.ToString();
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        endDate = item.Value.ToString();
                    }
                    else if (item.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "EffectFlag")
                    {
                        // These conditions use alias k and its count, TimeFlag and stopFlag
                        // columns, so the list query this filter joins must supply k. "3" keeps
                        // approved sheets with no k rows, or with TimeFlag > 0 and count >
                        // stopFlag. "2" keeps unapproved sheets, or approved ones with stopFlag =
                        // count and TimeFlag non-zero. "1" keeps approved ones with TimeFlag = 0.
                        // Any other value adds nothing.
                        if (BaseUtil.VarToStr(item.Value) == "3")
                        {
                            sqlFilter += " and (a.ApproveFlag =1 and (k.count = 0 or (k.count > 0 and k.TimeFlag > 0 and k.count>k.stopFlag)) )";
                        }
                        else if (BaseUtil.VarToStr(item.Value) == "2")
                        {
                            sqlFilter += " and ((a.ApproveFlag =1 and k.count > 0 and k.stopFlag = k.count and k.TimeFlag != 0) or a.ApproveFlag =0)";
                        }
                        else if (BaseUtil.VarToStr(item.Value) == "1")
                        {
                            sqlFilter += " and ((a.ApproveFlag =1 and k.count > 0 and k.TimeFlag = 0))";
                        }

                    }
                    else if (item.Key == "ApproveFlag")
                    {
                       SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(item.Value));

                    }
                    else if (Regex.IsMatch(item.Key, "^[A-Za-z0-9_]+$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                    }
                }
                // With neither bound given, operDate is limited to 2000-01-01 through ten years
                // after today. Both bounds are passed as yyyy-MM-dd.
                DateTime beginAmtDate = string.IsNullOrEmpty(beginDate) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(beginDate);
                DateTime endAmtDate = string.IsNullOrEmpty(endDate) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(endDate);
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", beginAmtDate.ToString("yyyy-MM-dd"), endAmtDate.ToString("yyyy-MM-dd"));


            }
            // A null obj gives just " 1 = 1 ", with no date range, so every row matches.
            return sqlFilter;
        }

        protected override object OnLoadListPage()
        {
            // The list page opens with the current user's configured query window as its default
            // date range.
            string BeginDate = user.SheetQueryDaysBegin;
            string EndDate = user.SheetQueryDaysEnd;
            return new { BeginDate, EndDate };
        }
        #endregion

        #region 加载、保存
        protected override object OnLoadPage(RechargeSchemePlan entity)
        {
            // Only the first detail's EndDate is checked. An approved sheet shows as expired only
            // when that date is before today. An approved sheet with no details counts as in
            // effect, and an unapproved one as not in effect. OnLoadEntity repeats this rule into
            // effectName.
            if (entity.ApproveFlag)
            {
                if (entity.Details.Count > 0)
                {
                    if (entity.Details[0].EndDate < DateTime.Today)
                    {
                        entity.effectFlag = "已过期";
                    }
                    else
                    {
                        entity.effectFlag = "已生效";
                    }
                }
                else
                {
                    entity.effectFlag = "已生效";
                }
            }
            else
            {
                entity.effectFlag = "未生效";
            }

            string BranchList = "";
            string VipClsList = "";
            String BranchId = "";
            DataTable Branch = SheetBranchGrantBiz.Proxy.SelectSheetBranchGrant(entity.Id);
            // Each row overwrites BranchFlag, so the last grant row decides it. With no rows,
            // BranchFlag keeps the value it already had.
            for (int i = 0; i < Branch.Rows.Count; i++)
            {
                if (Branch.Rows[i]["BranchId"].ToString().Trim() == "*")
                {
                    entity.BranchFlag = "0";
                }
                else
                {
                    entity.BranchFlag = "1";
                }
            }
            if (entity.BranchFlag == "1")
            {
                if (Branch.Rows.Count > 0)
                {
                    for (int j = 0; j < Branch.Rows.Count; j++)
                    {
                        // This yields ";A;B". TrimEnd leaves the leading separator, so idList
                        // starts with an empty element.
                        BranchId = BranchId + ";" + Branch.Rows[j]["BranchId"].ToString().Trim();
                    }
                }
                if (!string.IsNullOrEmpty(BranchId))
                {
                    string[] idList = BranchId.TrimEnd(';').Split(';');
                    var branchs = BranchBiz.Proxy.ListAll();
                    // Names come out in ListAll order, not grant order, and ids with no matching
                    // branch are dropped.
                    BranchList = string.Join(";", branchs.Where(i => idList.Contains(i.Id)).Select(i => i.Name));
                }
            }
            else
            {
                BranchList = string.Empty;
            }
            if (!string.IsNullOrEmpty(entity.VipClsId))
            {
                string[] idList = entity.VipClsId.TrimEnd(';').Split(';');
                var vipCls = VipClsBiz.Proxy.ListAll();
                VipClsList = string.Join(";", vipCls.Where(i => idList.Contains(i.Id)).Select(i => i.Name));
            }

            return new { BranchList = BranchList.TrimEnd(';'), VipClsList = VipClsList.TrimEnd(';') };
            
        }

        /// <summary>
        /// New sheets start scoped to all branches (flag "0") with PromotionFlag "1". OnValidate
        /// only requires VIP classes when PromotionFlag is "2".
        /// </summary>
        protected override void OnNewEntity(RechargeSchemePlan entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.BranchFlag = "0";
            entity.PromotionFlag = "1";
        }
        protected override void OnLoadEntity(RechargeSchemePlan entity)
        {
            if (!entity.IsNewEntity)
            {
                DataTable Branch = SheetBranchGrantBiz.Proxy.SelectSheetBranchGrant(entity.Id);
                // Same last-row-wins rule as in OnLoadPage.
                for (int i = 0; i < Branch.Rows.Count; i++)
                {
                    if (Branch.Rows[i]["BranchId"].ToString().Trim() == "*")
                    {
                        entity.BranchFlag = "0";
                    }
                    else
                    {
                        entity.BranchFlag = "1";
                    }
                }
                if (entity.BranchFlag == "1")
                {
                    string BranchArray = string.Empty;
                    if (Branch.Rows.Count > 0)
                    {
                        for (int j = 0; j < Branch.Rows.Count; j++)
                        {
                            // Builds "A;B;" with a trailing separator. OnSaveEntity trims that
                            // separator and turns it into "A,B".
                            BranchArray = BranchArray + Branch.Rows[j]["BranchId"].ToString().Trim() + ";";
                        }
                    }
                    entity.BranchId = BranchArray;
                }
                else
                {
                    entity.BranchId = string.Empty;
                }
            }
            if (!string.IsNullOrEmpty(entity.VipClsId))
            {
                // Stored ids end with ";" (OnSaveEntity appends one). Commas become semicolons and
                // outer semicolons are trimmed, e.g. "V1,V2;" becomes "V1;V2".
                entity.VipClsId = entity.VipClsId.Replace(',', ';').Trim(';');
            }

            if (entity.ApproveFlag)
            {
                if (entity.Details.Count > 0)
                {
                    if (entity.Details[0].EndDate < DateTime.Today)
                    {
                        entity.effectName = "已过期";
                    }
                    else
                    {
                        entity.effectName = "已生效";
                    }
                }
                else
                {
                    entity.effectName = "已生效";
                }

            }
            else
            {
                entity.effectName = "未生效";
            }
        }
        /// <summary>
        /// 保存单据前验证
        /// </summary>
        protected override ObjResult OnValidate(RechargeSchemePlan entity)
        {
            // Status stays 0 with a message on the first failed check. Only reaching the end sets
            // Status to 1.
            ObjResult res = new ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                res.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return res;
            }
            if (entity.Details.Count == 0)
            {
                res.Msg = "单据明细不能为空！";
                return res;
            }
            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                res.Msg = "机构范围选择指定门店时，机构列表不能为空！";
                return res;
            }
            if (entity.PromotionFlag == "2" && string.IsNullOrEmpty(entity.VipClsId))
            {
                res.Msg = "会员范围选择指定会员时，会员类别不能为空！";
                return res;
            }
            foreach (RechargeSchemePlanEntry item in entity.Details)
            {
                string a = BaseUtil.VarToStr(item.BeginDate);
                // An unset date is caught by comparing VarToStr's text for the default DateTime
                // against this literal, so the check depends on that exact format.
                if (BaseUtil.VarToStr(item.BeginDate) == "0001-1-1 0:00:00")
                {
                    res.Msg = "套餐开始时间不能为空！";
                    return res;
                }
                if (BaseUtil.VarToStr(item.EndDate) == "0001-1-1 0:00:00")
                {
                    res.Msg = "套餐结束时间不能为空！";
                    return res;
                }

                // Each detail needs EndDate >= BeginDate and BeginDate no earlier than today.
                // ToShortDateString drops the time, so a begin time of today 00:00 compares as
                // equal to today and passes.
                if (BaseUtil.VarToDate(item.EndDate) >= BaseUtil.VarToDate(item.BeginDate))
                {
                    if (BaseUtil.VarToDate(item.BeginDate) < BaseUtil.VarToDate(DateTime.Now.ToShortDateString()))
                    {
                        res.Msg = "单据明细中(" + item.SchemeId + ")的开始时间必须大于或者等于今天。";
                        return res;
                    }
                }
                else
                {
                    res.Msg = "单据明细中(" + item.SchemeId + ")的开始时间不能大于结束时间。";
                    return res;
                }
            }
            res.Status = 1;
            return res;
        }
        #region 保存
        /// <summary>
        /// 保存单据
        /// </summary>
        protected override void OnSaveEntity(RechargeSchemePlan entity)
        {
            List<String> BList = new List<String>();
            if (entity.IsNewEntity)
            {
                // New sheets get a number from GetSheetNo using prefix "PR" and the user's organ.
                // Type "PR" is also written into the grant rows below.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PR", Sess.User.OrganNo);
                entity.Type = "PR";
            }
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // "A;B;" becomes "A,B", the form split below.
                entity.BranchId = entity.BranchId.TrimEnd(';').Replace(';', ',');
            }

            if (!string.IsNullOrEmpty(entity.VipClsId))
            {
                // Makes sure the stored list ends with ";", e.g. "V1;V2" becomes "V1;V2;".
                if (entity.VipClsId.Substring(entity.VipClsId.Length - 1, 1) != ";")
                {
                    entity.VipClsId = entity.VipClsId + ";";
                }
            }
            // Flag "0" writes one "*" grant row. Any other non-empty flag writes one row per
            // non-empty comma part, which needs BranchId to be non-null; OnValidate rejects an
            // empty list only for flag "1". An empty flag writes no grant rows.
            if (entity.BranchFlag == "0")
            {
                string ZeroBranch = "*";
                SheetBranchGrantBiz.Proxy.InsertSheetBranchGrantZero(entity.Id, entity.Type, ZeroBranch);
            }
            else if (entity.BranchFlag != "")
            {
                for (int i = 0; i < entity.BranchId.Split(',').Length; i++)
                {
                    if (entity.BranchId.Split(',')[i] != "")
                    {
                        BList.Add(entity.BranchId.Split(',')[i]);
                    }
                }
                SheetBranchGrantBiz.Proxy.InsertSheetBranchGrant(entity.Id, entity.Type, BList);
            }
            // Every save resets each detail's ApproveFlag to "0".
            foreach (var item in entity.Details)
            {
                item.ApproveFlag = "0";
            }

        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult res = new ObjResult();
            // Before the sheet is marked approved, its end dates are read and written back with
            // the " 23:58:59" time suffix. Approve receives true and the approving user's ID.
            DataTable result = RechargeSchemeManageBiz.Proxy.selectEndDate(id);
            RechargeSchemeManageBiz.Proxy.updateEndDate(result, " 23:58:59");

            RechargeSchemePlanBiz.Proxy.Approve(id, true, Sess.User.ID);
            res.Status = 1;
            return res;
        }
        #endregion
        #endregion
        #region 单据相关

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {

            string id = queryParam.Id;
            string sheetType = param.SheetType;
            // Always returns the five-column table, with one row per scheme found under the
            // requested id.
            DataTable dt = GetTable();
            dt = GetItemBySheetType(dt, sheetType, id, param);
            return dt;
        }

        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            EntityParams ep = new EntityParams();

            // Single quotes are doubled so the id stays inside the string literal. A null id
            // becomes '' and so matches a.Id = ''.
            ep.SqlFilter = "a.Id='" + (id ?? string.Empty).Replace("'", "''") + "'";
            var entrys = RechargeSchemeBiz.Proxy.ListByParams(ep);
            for (int i = 0; i < entrys.Count; i++)
            {
                DataRow dr = dt.NewRow();
                dr["SchemeId"] = entrys[i].Id;
                dr["SchemeName"] = entrys[i].Name;
                // Amounts are formatted to two decimals, e.g. 100 becomes "100.00". BeginDate and
                // EndDate stay unset for the user to fill.
                dr["RechargeAmt"] = BaseUtil.VarToFloat(entrys[i].RechargeAmt).ToString("f2");
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private DataTable GetTable()
        {
            // All columns are untyped, so they hold strings. Their names must match the keys
            // GetItemBySheetType writes.
            DataTable dt = new DataTable
            {
                Columns =
                {
                    "SchemeId",
                    "SchemeName",
                    "RechargeAmt",
                    "BeginDate",
                    "EndDate"
                }
            };
            return dt;
        }


        #endregion
	}
}
