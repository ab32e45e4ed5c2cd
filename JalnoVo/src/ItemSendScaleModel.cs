/*
 * Holds one item row with barcode, scale code, name, class, retail and promotion prices and a
 * valuation flag. The prices are doubles; the codes and flags are strings.
 */
namespace JalnoVo
{
    public class ItemSendScaleModel
    {
        public string ItemId { get; set; }

        public string Barcode { get; set; }

        public string ScaleCode { get; set; }

        public string Name { get; set; }

        public string ClsId { get; set; }

        public string ClsName { get; set; }

        public double RetailPrice { get; set; }

        public double PromotionPrice { get; set; }

        public string ValuationFlag { get; set; }
    }
}
