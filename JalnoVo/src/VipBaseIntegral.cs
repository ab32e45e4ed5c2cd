namespace JalnoVo
{
    /// <summary>
    /// VipBaseIntegral
    /// </summary>
    public class VipBaseIntegral
    {
        /// <summary>
        /// FlowId
        /// </summary>
        public double FlowId { get; set; }
        /// <summary>
        /// IntegralRangeType
        /// </summary>
        public string IntegralRangeType { get; set; }
        /// <summary>
        /// IntegralRangeCode
        /// </summary>
        public string IntegralRangeCode { get; set; }
        /// <summary>
        /// ConsAmt
        /// </summary>
        public double ConsAmt { get; set; }
        /// <summary>
        /// IntegralScore
        /// </summary>
        public double IntegralScore { get; set; }
        /// <summary>
        /// VipClsId
        /// </summary>
        public string VipClsId { get; set; }
        /// <summary>
        /// BranchId
        /// </summary>
        public string BranchId { get; set; }
    }
}
