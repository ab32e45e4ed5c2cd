/*
 * Holds consignee and taker contact data for one sheet, linked by SheetId and keyed by an int Id.
 * Dates are strings, and no property is required.
 */
namespace JalnoVo
{
    public class RetailCustomer
    {
        public int Id { get; set; }

        public string SheetId { get; set; }

        public string Consignee { get; set; }

        public string ConMobile { get; set; }

        public string SendDate { get; set; }

        public string ConAddr { get; set; }

        public string ConMemo { get; set; }

        public string Taker { get; set; }

        public string TakerMobile { get; set; }

        public string TakeDate { get; set; }

        public string TakeMemo { get; set; }
    }
}
