/*
 * Links a scope ID to one item together with that item's barcode and name.
 */
namespace JalnoVo
{
    public class PosCookScopeEntry
    {
        public string ScopeId { get; set; }

        public string ItemId { get; set; }

        public string Barcode { get; set; }

        public string ItemName { get; set; }
    }
}
