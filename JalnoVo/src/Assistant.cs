namespace JalnoVo
{
    /// <summary>
    /// Sales assistant record that belongs to one shop through BranchId; Status is kept as free
    /// text, not an enum.
    /// </summary>
    public class Assistant
    {
        /// <summary>
        /// 导购员ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 所属店铺
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }
    }
}
