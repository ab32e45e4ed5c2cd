/*
 * Supplies a pick list of BranchManageScope rows and adds no row restriction of its own.
 */
using System.Web;
using System.Web.Mvc;

using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    public class BranchManageScopePickController : PickController<BranchManageScope>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            return " 1=1 ";
        }
    }
}
