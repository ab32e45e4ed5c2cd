namespace JalnoVo
{
    /// <summary>
    ///  电子秤电子数据对象
    /// </summary>
    public class WeightScaleData
    {
        /// <summary>
        /// 是否稳定
        /// </summary>
        public bool IsStable { get; set; }
        /// <summary>
        /// 是否风吹0
        /// </summary>
        public bool IsZero { get; set; }
        /// <summary>
        /// 是否为剩重
        /// </summary>
        public bool IsSuttle { get; set; }
        /// <summary>
        /// 是否超重
        /// </summary>
        public bool IsOverLoad { get; set; }
        /// <summary>
        /// 是否地板载荷
        /// </summary>
        public bool IsBelowLoad { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        public float Weight { get; set; }
        /// <summary>
        /// 卡夫重量
        /// </summary>
        public float TareWeight { get; set; }
    }
}
