/*
 * Holds one item line with quantity, retail and promotion prices, a promotion ID and flags.
 */
namespace JalnoVo
{
    public class PosReturnTable
    {
        public string Id { get; set; }

        public string IdName { get; set; }

        public string Barcode { get; set; }

        public double ItemQty { get; set; }

        public double RetailPrice { get; set; }

        public double PromotionPrice { get; set; }

        public string ItemPromotionId { get; set; }

        public string VipDiscountFlag { get; set; }

        public string PGFlag { get; set; }

        /// <summary>
        /// QtyInt is a double even though it sits next to an integer-style name, so fractions are
        /// not rejected here.
        /// </summary>
        public double QtyInt { get; set; }
        /// <summary>
        /// IsItemBarcodeUnit is a bool and defaults to false, while the string flags default to
        /// null.
        /// </summary>
        public bool IsItemBarcodeUnit { get; set; }
    }
}
