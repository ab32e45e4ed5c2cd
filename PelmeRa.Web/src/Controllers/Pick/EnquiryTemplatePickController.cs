/*
 * Offers every enquiry template. The " 1=1 " fragment adds no condition and search input is
 * ignored.
 */
using PelmeRa.Model.Delivery;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    public class EnquiryTemplatePickController : PickController<EnquiryTemplate>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            return " 1=1 ";
        }
    }
}
