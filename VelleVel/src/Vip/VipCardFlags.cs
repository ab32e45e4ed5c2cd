namespace VelleVel.Vip
{
    /// <summary>
    /// 会员卡类型
    /// </summary>
    public enum VipCardFlags
    {
        /// <summary>
        /// 条码卡
        /// </summary>
        CodeCard = 0,
        /// <summary>
        /// 磁条卡
        /// </summary>
        MaglevCard = 1,
        /// <summary>
        /// IC卡
        /// </summary>
        ICCard = 2,
        /// <summary>
        /// RFID卡
        /// </summary>
        RFIDCard = 3,
        /// <summary>
        /// 其它类型
        /// </summary>
        OtherCard = 4,
        /// <summary>
        /// 无物卡
        /// </summary>
        NoneMatterCard = 5,
    }
}
