namespace PelmeRa.Model.EvtatixPay
{
    /// <summary>
    /// Request body for a barcode payment. Its fields are added to those of EvtatixSetInfoParentBody.
    /// </summary>
    public class EvtatixSetBarcodeBody:EvtatixSetInfoParentBody
    {
        public string orderNo { get; set; }
        public string auth_code { get; set; }
        public string orderNo_info { get; set; }
        /// <summary>
        /// This is an int, so the amount can hold no fractional part.
        /// </summary>
        public int total_amount { get; set; }
        public string mch_create_ip { get; set; }

    }
}
