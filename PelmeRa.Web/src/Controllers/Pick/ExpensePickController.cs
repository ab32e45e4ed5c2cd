/*
 * Expense picker that returns an always-true SQL filter, and the trailing extra space changes
 * nothing.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    public class ExpensePickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.Account.Expense>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            return " 1=1  ";
        }
    }
}
