namespace VelleVel
{
    /// <summary>
    /// 积分规则适用范围 (VipBaseIntegral.IntegralRangeType holds the number as text)
    /// </summary>
    public enum VipBaseIntegralRangeType
    {
        /// <summary>
        /// 全店限定
        /// </summary>
        All = 0,
        /// <summary>
        /// 按类别
        /// </summary>
        Cls = 1,
        /// <summary>
        /// 按品牌
        /// </summary>
        Brand = 2,
    }
}
