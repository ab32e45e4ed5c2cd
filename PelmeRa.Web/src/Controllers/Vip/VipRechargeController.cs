/*
 * Controller for store recharge sheets on the generic sheet-page base. The list page gets its
 * default query day range from the current session user. OnSqlFilter adds no extra condition.
 * GetLoadData loads one recharge by Id and wraps it in an XResult.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.Vip;
using TellaVan.Model;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using System.Linq.Expressions;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// 门店充值
    /// </summary>    
    public class VipRechargeController : SheetPageController<VipRecharge>
    {
        protected override string GetFuncId()
        {
            return "0628";
        }

        /// <summary>
        /// Returns the begin and end query days stored on the session user, for the list page to
        /// use as its initial date range.
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                queryDaysBegin = Sess.User.SheetQueryDaysBegin,
                queryDaysEnd = Sess.User.SheetQueryDaysEnd
            };
        }
        protected override string OnSqlFilter(object obj)
        {
            // " 1=1 " is always true, so this filter does not narrow the query.
            return " 1=1 ";
        }

        [HttpGet]
        public object GetLoadData(string Id)
        {
            // The loaded model, whatever Load returns for this Id, is wrapped as is.
            var model = VipRechargeBiz.Proxy.Load(Id);
            return new XResult<VipRecharge>(model);
        }
    } 
}
