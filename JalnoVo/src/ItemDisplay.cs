/*
 * Holds only an item's ID, barcode and name as settable strings.
 */
namespace JalnoVo
{
    public class ItemDisplay
    {
        public string Id { get; set; }
        public string Barcode { get; set; }
        public string Name { get; set; }
    }
}
