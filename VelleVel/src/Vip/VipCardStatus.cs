namespace VelleVel.Vip
{
    /// <summary>
    /// Each state carries an explicit number from 0 to 5. Reordering the members keeps those
    /// numbers, but renumbering them changes what a stored value means.
    /// </summary>
    public enum VipCardStatus
    {
        /// <summary>
        /// 未做卡
        /// </summary>
        NotMake = 0,
        /// <summary>
        /// 未发行
        /// </summary>
        NotIssue = 1,
        /// <summary>
        /// 未销售
        /// </summary>
        Normal = 2,
        /// <summary>
        /// 已禁用
        /// </summary>
        Invalid = 3,
        /// <summary>
        /// 已挂失
        /// </summary>
        ReportLosed = 4,
         /// <summary>
         /// 已回收
         /// </summary>
        Recovered = 5,
    }
}
