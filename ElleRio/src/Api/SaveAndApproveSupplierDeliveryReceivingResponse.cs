/*
 * Returns a success flag and a string of item ids from the operation.
 */
namespace ElleRio.Api
{
    public class SaveAndApproveSupplierDeliveryReceivingResponse
    {
        public bool Result { get; set; }
        public string ItemIds { get; set; }
    }
}
