/*
 * The selected supplier's id and name, both as strings.
 */
namespace ElleRio.Api
{
    public class GetSupplierResponse
    {
        public string selectSupplierId { get; set; }
        public string selectSupplierName { get; set; }
    }
}
