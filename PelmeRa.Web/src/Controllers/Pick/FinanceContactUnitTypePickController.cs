/*
 * Serves AccountProjectType records through the shared PickController base, with no filter of its
 * own.
 */
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;


namespace PelmeRa.Web.Controllers.Pick
{
    public class FinanceContactUnitTypePickController : PickController<AccountProjectType>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            // This always-true condition excludes no rows.
            return " 1=1 ";
        }
    }
}
