/*
 * Returns a boolean outcome in Reulst and a string of item ids.
 */
namespace ElleRio.Api
{
    public class SaveAndApproveSupplierDeliveryReturningResponse
    {
        public bool Reulst { get; set; }
        public string ItemIds { get; set; }
    }
}
