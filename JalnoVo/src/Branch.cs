/*
 * Holds one store record as plain settable properties. Flags, times and codes are kept as strings,
 * and only the credit line is a number. Nothing here validates or converts any value.
 */
namespace JalnoVo
{
    public class Branch
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ParentId { get; set; }
        public string Property { get; set; }
        public string SavingCardFlag { get; set; }
        public string SystemId { get; set; }
        public string POSFlag { get; set; }
        public string DefaultPOSStorage { get; set; }
        public string UseFlag { get; set; }
        public string ReceiptPrintFlag { get; set; }
        public string DeliveryBranchId { get; set; }
        public string Other2 { get; set; }
        /// <summary>
        /// LeagueCreditLine is the only numeric property, so it defaults to 0 when unset, while
        /// every string property defaults to null.
        /// </summary>
        public double LeagueCreditLine { get; set; }
        public string Managescope { get; set; }
        public string Addr { get; set; }
        public string Tel { get; set; }
        public string DutyTimeFlag { get; set; }
        public string BranchDutyTime { get; set; }
        public string UnionPayFlag { get; set; }
        public string EInvoiceUrl { get; set; }
        public string RoundFlag { get; set; }
        public string SalesManFlag { get; set; }
        /// <summary>
        /// 请求开始时间
        /// </summary>
        public string RequestBeginTime { get; set; }
        /// <summary>
        /// 请求结束时间
        /// </summary>
        public string RequestEndTime { get; set; }
    }
}
