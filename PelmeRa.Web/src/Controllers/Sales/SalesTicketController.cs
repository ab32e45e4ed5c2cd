/*
 * Serves the sales ticket list page by supplying its starting values and turning the page's query
 * object into a SQL filter string. OnSqlFilter appends one condition per field, then always adds a
 * salesman-or-creator scope for the current user and an approval fragment, whatever the user
 * entered.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// 这个类是与SalesTicket对象关联的MVC控制器
    /// .net版本:.net 4.0(这个项目是支持.net 4.0)
    /// 继承基类:SheetPageController<SalesTicket>
    /// 对象名:销售单
    /// </summary>
    public partial class SalesTicketController : SheetPageController<SalesTicket>
    {
        protected override string GetFuncId() { return "0506"; }
        protected override object OnLoadListPage()
        {
            DataTable dt = SalesTicketBiz.Proxy.GetPayWay(" a.Flag in('1','2')");
            // The default query range comes from the logged-in user's session settings, not from
            // the request.
            return new { BeginDate = Sess.User.SheetQueryDaysBegin, EndDate = Sess.User.SheetQueryDaysEnd, PayWay = dt };
        }
        protected override string OnSqlFilter(dynamic obj)
        {
            string Id = obj.Id;
            string BranchId = obj.BranchId;
            string CustomerId = obj.CustomerId;
            string OperId = obj.OperId;
            string SalesMan = obj.SalesMan;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;
            string CustomerRegionId = obj.CustomerRegionId;
            string CustomerTradeId = obj.CustomerTradeId;
            string PrintCount = obj.PrintCount;
            string PayWay = obj.PayWay;
            string PayStatus = obj.AccountStatus;
            string Memo = obj.Memo;
            // The always-true start lets every later fragment, including the raw ones below, begin
            // with "and" without checking what came before.
            string q = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref q, "a.Id", BaseUtil.VarToStr(Id));
            SqlUtil.AndQSame(ref q, "a.BranchId", BaseUtil.DecodeKeyAsStr(BranchId));
            SqlUtil.AndQSame(ref q, "a.CustomerId", BaseUtil.DecodeKeyAsStr(CustomerId));
            SqlUtil.AndQSame(ref q, "a.OperId", BaseUtil.DecodeKeyAsStr(OperId));
            SqlUtil.AndQSame(ref q, "a.SalesMan", BaseUtil.DecodeKeyAsStr(SalesMan));
            // An empty start falls back to a fixed early date and an empty end to today plus ten
            // years, so a date condition is always applied, sent as yyyy-MM-dd text.
            DateTime start = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime End = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref q, "a.operDate", start.ToString("yyyy-MM-dd"), End.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref q, "a.ApproveFlag", BaseUtil.VarToStr(ApproveFlag));
            // A region matches itself or any region the child-region database function returns for
            // it, so a parent region also finds customers in its sub-regions.
            if (!string.IsNullOrEmpty(BaseUtil.DecodeKeyAsStr(CustomerRegionId)))
            {
                q += " and (e.CustomerRegionId=" + SqlUtil.GetSQLValue(BaseUtil.DecodeKeyAsStr(CustomerRegionId)) + " or e.CustomerRegionId in(select * from Bi_Fn_Get_ChildCustomeRegion(" + SqlUtil.GetSQLValue(BaseUtil.DecodeKeyAsStr(CustomerRegionId)) + ")))";
            }
            SqlUtil.AndQSame(ref q, "e.CustomerTradeId", BaseUtil.DecodeKeyAsStr(CustomerTradeId));
            SqlUtil.AndQSame(ref q, "a.PrintCount", PrintCount);
            SqlUtil.AndQSame(ref q, "a.PayWay", PayWay);
            // ISNULL counts tickets with no cs payment status as '0'; the value comes from the
            // query object's AccountStatus field.
            SqlUtil.AndQSame(ref q, "ISNULL(cs.PayStatus,'0')", BaseUtil.VarToStr(PayStatus));
            SqlUtil.AndQDoubleLike(ref q, "a.Memo", Memo);
            //当前用户的数据范围过滤。特别注意：如果是只有查看自己制单的权限，必须过滤掉其它
            //制单人的记录！
            q += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan({0})) or a.OperId={0}) ", SqlUtil.GetSQLValue(Sess.User.ID));

            // The approval fragment for this entity type and user is appended last, after the data
            // scope.
            q += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            return q;
        }
    }
}
