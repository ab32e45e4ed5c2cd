using System;

namespace JalnoVo
{
    /// <summary>
    /// VipMultipleIntegral
    /// </summary>
    public class VipMultipleIntegral
    {
        /// <summary>
        /// FlowId
        /// </summary>
        public double FlowId { get; set; }
        /// <summary>
        /// Type
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// BeginTime
        /// </summary>
        public string BeginTime { get; set; }
        /// <summary>
        /// EndTime
        /// </summary>
        public string EndTime { get; set; }
        /// <summary>
        /// BeginDate
        /// </summary>
        public DateTime BeginDate { get; set; }
        /// <summary>
        /// EndDate
        /// </summary>
        public DateTime EndDate { get; set; }
        /// <summary>
        /// WeekdayStr
        /// </summary>
        public string WeekdayStr { get; set; }
        /// <summary>
        /// Monthday
        /// </summary>
        public string Monthday { get; set; }
        /// <summary>
        /// IntegralMulti
        /// </summary>
        public double IntegralMulti { get; set; }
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
