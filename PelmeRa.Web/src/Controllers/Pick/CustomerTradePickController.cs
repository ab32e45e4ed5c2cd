/*
 * Customer trade picker whose SQL filter is always true, so no record is excluded.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    public class CustomerTradePickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.CustomerTrade>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            return " 1=1 ";
        }
    }
}
