/*
 * Holds one item line of a recharge scheme sheet, keyed by SheetId and Sequence. Use counter,
 * validity, limit and actual quantities are ints, and EndDate is a string.
 */
namespace JalnoVo
{
    public class RechargeSchemeEntry
    {
        public double FlowId { get; set; }

        public string SheetId { get; set; }

        public int Sequence { get; set; }

        public string ItemId { get; set; }

        public string Barcode { get; set; }

        public string ItemName { get; set; }

        public int UseCounter { get; set; }

        public string RechargeType { get; set; }

        public int Validate { get; set; }

        public string EndDate { get; set; }

        public int LimitQuantity { get; set; }

        public int ActualQuantity { get; set; }
    }
}
