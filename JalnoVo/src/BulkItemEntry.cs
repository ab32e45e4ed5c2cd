/*
 * Pairs a bulk item ID with one item ID; both strings are null until set.
 */
namespace JalnoVo
{
    public class BulkItemEntry
    {
        public string BulkItemId { get; set; }
        public string ItemId { get; set; }
    }
}
