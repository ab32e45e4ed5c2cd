/*
 * Pairs one item ID with one barcode, so an item with several barcodes needs several instances.
 */
namespace JalnoVo
{
    public class ItemAndBarcode
    {
        public string ItemId { get; set; }

        public string Barcode { get; set; }
    }
}
