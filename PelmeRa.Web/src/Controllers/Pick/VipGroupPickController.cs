/*
 * Serves the member-group pick list without narrowing it: the filter is always " 1=1 ", whatever
 * the parameters hold.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Model;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll.Vip;
using PelmeRa.Model.View;
using LanteTec.Bll;
using Microsoft.CSharp.RuntimeBinder;
namespace PelmeRa.Web.Controllers.Pick
{
    public class VipGroupPickController : PickController<VipGroup>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            var sqlFilter = " 1=1  ";

            return sqlFilter;
        }
    }
}
