/*
 * Supplies the branch-class pick filter with no restriction: the condition 1=1 matches every row.
 */
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Pick
{
    public class BranchClsPickController : PickController<BranchCls>
    {
        protected override string OnSqlFilter(dynamic queryParam,dynamic param)
        {
            return " 1=1 ";
        }
    }
}
