namespace JalnoVo
{
    /// <summary>
    /// Minimal id-to-name pair used for lookups.
    /// </summary>
    public class ItemNameEntity
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ItemName { get; set; }
    }
}
