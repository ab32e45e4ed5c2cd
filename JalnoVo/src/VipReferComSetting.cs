namespace JalnoVo
{
    /// <summary>
    /// VipReferComSetting
    /// </summary>
    public class VipReferComSetting
    {
        /// <summary>
        /// FlowId
        /// </summary>
        public double FlowId { get; set; }
        /// <summary>
        /// ReferSeries
        /// </summary>
        public int ReferSeries { get; set; }
        /// <summary>
        /// IntegralComRate
        /// </summary>
        public double IntegralComRate { get; set; }
    }
}
