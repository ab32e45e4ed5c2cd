/*
 * Department picker with an always-true SQL filter, so parameters never narrow the list.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    public class DepartmentPickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.Department>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            return " 1=1 ";
        }
    }
}
