/*
 * Offers every deposit item. The " 1=1 " fragment adds no condition and search input is ignored.
 */
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    public class DepositItemPickController : PickController<DepositItem>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            return " 1=1  ";
        }
    }
}
