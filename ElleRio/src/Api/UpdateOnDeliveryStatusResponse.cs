/*
 * Returns an info string and a retail id named OutPrintRetailId.
 */
namespace ElleRio.Api
{
    public class UpdateOnDeliveryStatusResponse
    {
        public string Info { get; set; }
        public string OutPrintRetailId { get; set; }
    }
}
