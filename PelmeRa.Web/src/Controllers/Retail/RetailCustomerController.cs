/*
 * Builds the retail customer list page's data query. OnSqlFilter turns each filled-in filter field
 * into a "like" condition on the matching column of alias a. OnGetData passes the page info, the
 * current user's ID and ps.SqlFilter to the customer business proxy.
 */
namespace PelmeRa.Web.Controllers.Retail
{
    using ZalvoRa.Core;
    using PelmeRa.Bll;
    using PelmeRa.Model;
    using PelmeRa.Web.Controllers.Page;
    using System.Web.Mvc;

    public class RetailCustomerController : ListPageController<RetailCustomer>
    {
        protected override string GetFuncId()
        {
            return "0459";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The always-true " 1=1 " seed lets every added condition follow an AND, and with no
            // filters the whole list matches.
            string filterSql = " 1=1 ";
            // Each field adds a condition only when it is present and not an empty string, so
            // blank inputs never narrow the results.
            if (obj.Consignee != null)
            {
                if (obj.Consignee.Value != "")
                {
                    SqlUtil.AndQDoubleLike(ref filterSql, "a.Consignee", BaseUtil.VarToStr(obj.Consignee.Value));
                }
            }
            if (obj.ConMobile != null)
            {
                if (obj.ConMobile.Value != "")
                {
                    SqlUtil.AndQDoubleLike(ref filterSql, "a.ConMobile", BaseUtil.VarToStr(obj.ConMobile.Value));
                }
            }
            if (obj.SheetId != null)
            {
                if (obj.SheetId.Value != "")
                {
                    SqlUtil.AndQDoubleLike(ref filterSql, "a.SheetId", BaseUtil.VarToStr(obj.SheetId.Value));
                }
            }
            if (obj.Taker != null)
            {
                if (obj.Taker.Value != "")
                {
                    SqlUtil.AndQDoubleLike(ref filterSql, "a.Taker", BaseUtil.VarToStr(obj.Taker.Value));
                }
            }
            if (obj.TakerMobile != null)
            {
                if (obj.TakerMobile.Value != "")
                {
                    SqlUtil.AndQDoubleLike(ref filterSql, "a.TakerMobile", BaseUtil.VarToStr(obj.TakerMobile.Value));
                }
            }
            return filterSql;
        }

        protected override object OnGetData(EntityParams ps)
        {
            // The current user's ID goes to the query with the page info and filter text.
            return EntityBiz<RetailCustomerBiz, RetailCustomer>.Proxy.ListBySqlParams(ps.PagerInfo, Sess.User.ID, ps.SqlFilter);
        }
    }
}
