/*
 * Serves the gift exchange plan sheet page: it supplies default query dates for the list, turns
 * the list's filter fields into a SQL WHERE fragment over the alias a, and ends a plan on request.
 * The filter starts from 1=1 so that each later condition can be appended with AND. Stopping loads
 * the plan first and calls the business layer only while the plan is still in effect.
 */
using PelmeRa.Bll.Vip;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using System;

namespace PelmeRa.Web.Controllers.Vip
{
	public class GiftExChangePlanManageController : SheetPageController<GiftExChangePlanManage>
	{
		protected override string GetFuncId()
		{
			return "0686";
		}

		protected override object OnLoadListPage()
		{
			return new
			{
				begindate = Sess.User.SheetQueryDaysBegin,
				enddate = Sess.User.SheetQueryDaysEnd
			};
		}

		protected override string OnSqlFilter(dynamic obj)
		{
			string branchId = obj.BranchId;
			string operDateFrom = obj.OperDateFrom;
			string operDateTo = obj.OperDateTo;
			string validFlag = obj.ValidFlag;
			string planFlag = obj.PlanFlag;
			string itemId = obj.ItemId;
			string giftTicketClsId = obj.GiftTickeClsId;
			string sqlFilter = " 1=1 ";
			// Operators without the super grant flag see only plans for branches they may operate,
			// plus plans stored for all branches as '*'.
			if (Sess.User.SuperGrantFlag != "1")
			{
				sqlFilter = sqlFilter + " AND (a.BranchId in (SELECT BranchId FROM  Sys_Fn_Select_OperatorBranch('" + (Sess.User.ID ?? "").Replace("'", "''") + "')) or a.BranchId = '*') ";
			}
			// An empty From date falls back to 2000-01-01 and an empty To date to ten years after
			// today, so a blank range matches nearly every plan.
			DateTime beginDate = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
			DateTime endDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
			// Drops only plans that end before the range starts or begin after it ends, so a plan
			// overlapping the range by a single day is kept.
			sqlFilter = sqlFilter + " AND NOT ((a.EndDate <'" + beginDate.ToString("yyyy-MM-dd") + "') OR (a.BeginDate >'" + endDate.ToString("yyyy-MM-dd") + "')) ";
			// Flag 1 keeps plans that ended before today and flag 2 keeps those still running
			// today; style 23 renders today as yyyy-MM-dd for the string comparison.
			if (validFlag == "1")
			{
				sqlFilter += " and a.EndDate < CONVERT(VARCHAR(100),GETDATE(),23) ";
			}
			if (validFlag == "2")
			{
				sqlFilter += " and a.EndDate >= CONVERT(VARCHAR(100),GETDATE(),23) ";
			}
			if (!string.IsNullOrEmpty(branchId))
			{
				sqlFilter = sqlFilter + " and (a.BranchId='*' or a.BranchId ='" + branchId.Replace("'", "''") + "') ";
			}
			// Both plan kinds store their target in ItemId: flag 0 compares it with the item id
			// and flag 1 with the gift ticket class id.
			if (planFlag == "0")
			{
				SqlUtil.AndQSame(ref sqlFilter, "a.ItemId", itemId);
			}
			else if (planFlag == "1")
			{
				SqlUtil.AndQSame(ref sqlFilter, "a.ItemId", giftTicketClsId);
			}
			SqlUtil.AndQSame(ref sqlFilter, "a.PlanFlag", planFlag);
			return sqlFilter;
		}

		public object Stop(string id)
		{
			GiftExChangePlanManage giftExChangePlanManage = GiftExChangePlanManageBiz.Proxy.Load(id);
			// A plan that is no longer in effect returns a failure message without calling the
			// stop operation.
			if (giftExChangePlanManage.EffectFlag == "0")
			{
				return new
				{
					success = false,
					msg = "当前计划已不生效，无需终止"
				};
			}
			if (GiftExChangePlanManageBiz.Proxy.StopGiftExChangePlanManage(id))
			{
				// The log entry is written only after the stop succeeded.
				Share.Log("兑换计划管理", Sess.User.Name + "对计划进行终止操作");
				return new
				{
					success = true
				};
			}
			return new
			{
				success = false,
				msg = "终止计划失败"
			};
		}
	}
}
