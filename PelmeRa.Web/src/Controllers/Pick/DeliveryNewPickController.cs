/*
 * Limits delivery picks to approved, unloaded, non-red records whose Id is not a VoucherId in
 * DeliveryReceiving. Search input is ignored.
 */
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    public class DeliveryNewPickController : PickController<DeliveryMaster>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            return " a.ApproveFlag = '1' and LoadingFlag='0' and a.RedState='0' and a.Id not in ( select VoucherId from DeliveryReceiving) ";
        }
    }
}
