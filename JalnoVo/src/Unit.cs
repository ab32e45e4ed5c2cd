namespace JalnoVo
{
    /// <summary>
    /// 单位
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// 单位ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
    }
}
