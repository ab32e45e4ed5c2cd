/*
 * Serves the list, query and approve endpoints for delivery return stock sheets by overriding
 * hooks of SheetPageController. OnSqlFilter turns the JSON query object into a WHERE fragment that
 * starts from " 1=1 ", which is why each later condition can be appended. The fragment always ends
 * with the multi-stage approval condition for the current user. GetLoadPower leaves approval as
 * the only change the page can make to a sheet.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ElleRio;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Delivery
{
    public class DeliveryReturnStockController : SheetPageController<Model.DeliveryReturnStock>
    {
        protected override String GetFuncId()
        {
            return "0714"; //编号0714
        }

        protected override Object OnLoadListPage()
        {
			// Sends the user's default query day range to the list page, so it can fill its date
			// fields.
			var begin = user.SheetQueryDaysBegin;
			var end = user.SheetQueryDaysEnd;
			
			return new {begin, end };
		}

        /// <summary>
        /// 设置查询
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override String OnSqlFilter(Object obj)
        {
            var sWhere = " 1=1 ";

            // With no query object, only the approval condition added below is applied.
            if (obj != null)
            {
                var _OperDateFrom = "";
                var _OperDateTo = "";
                // The cast throws if the query is not a JSON object.
                foreach (var p in (JObject)obj)
                {
						
                    // The date bounds are only collected here and applied once after the loop, so
                    // key order does not matter.
                    if (p.Key == "OperDateFrom")
                    {
                        _OperDateFrom = p.Value + "";
                    }
                    else if (p.Key == "OperDateTo")
                    {
                        _OperDateTo = p.Value + "";
                    }
                     else if (p.Key == "Id")
                    {
                        ZalvoRa.Core.SqlUtil.AndQDoubleLike(ref sWhere, "a.Id",BaseUtil.VarToStr(p.Value));

                    }
                    else if (p.Key == "BranchId")
                    {
                        ZalvoRa.Core.SqlUtil.AndOneOrManySql(ref sWhere, "a.BranchId",BaseUtil.VarToStr(p.Value));
                        
                    }
					else if (p.Key == "DCBranchId")
                    {
                        ZalvoRa.Core.SqlUtil.AndOneOrManySql(ref sWhere, "a.DCBranchId",BaseUtil.VarToStr(p.Value));
                        
                    }
                    else if (p.Key == "OperName")
                    {
                        ZalvoRa.Core.SqlUtil.AndQSame(ref sWhere, "a.OperId", BaseUtil.VarToStr(p.Value));

                    }
                    else if (p.Key == "ApproveFlag")
                    {
                        ZalvoRa.Core.SqlUtil.AndQSame(ref sWhere, "a.ApproveFlag", BaseUtil.VarToStr(p.Value));

                    }
                    else if (Regex.IsMatch(p.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        ZalvoRa.Core.SqlUtil.AndQDoubleLike(ref sWhere, "a." + p.Key, BaseUtil.VarToStr(p.Value));

                    }

                }
                // A missing bound falls back to a fixed early date or to ten years from today, so
                // a filter with only OperDateTo still gets a lower bound.
                var startDate = string.IsNullOrEmpty(_OperDateFrom)
                                      ? BaseUtil.VarToDate("2000-01-01")
                                      : BaseUtil.VarToDate(_OperDateFrom);
                var endDate = string.IsNullOrEmpty(_OperDateTo)
                                  ? DateTime.Today.AddYears(10)
                                  : BaseUtil.VarToDate(_OperDateTo);
                SqlUtil.AndQSmallDate(ref sWhere, "a.operDate", startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
            }
			// Appended even when obj is null.
			sWhere+=MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID); //增加角色多级审核判读sql条件语句
            return sWhere;
        }
        
           
           protected override ObjResult OnApprove(String id)
        {
           DeliveryReturnStockBiz.Proxy.Approve(id,true,Sess.User.ID);
         
            // Status 1 is returned whenever Approve returns without throwing.
            return new ObjResult() { Status = 1 };
        }


        protected override PowerItem GetLoadPower()
        {
            // Keeps the base permissions but turns off insert, update and delete.
            var power = base.GetLoadPower();
            power.CanInsert = false;
            power.CanUpdate = false;
            power.CanDelete = false;
            power.CanDelete = false;
            return power;
        }
    }
}
