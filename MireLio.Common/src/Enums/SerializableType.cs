namespace MireLio.Common.Enums
{
    /// <summary>
    /// 序列化实体类型
    /// </summary>
    public enum SerializableType
    {
        /// <summary>
        /// 商品品牌
        /// </summary>
        ItemBrandEntity = 0
    }
}
