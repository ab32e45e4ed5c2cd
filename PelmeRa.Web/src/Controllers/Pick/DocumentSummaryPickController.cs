/*
 * Document summary picker whose SQL filter is always true, so every row can be picked.
 */
namespace PelmeRa.Web.Controllers.Pick
{
    public class DocumentSummaryPickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.Purchase.DocumentSummary>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            return " 1=1 ";
        }
    }
}
