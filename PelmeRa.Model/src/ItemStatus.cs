namespace PelmeRa.Model
{
    /// <summary>
    /// 商品状态 (Item.ItemStatus): 0正常 1预淘汰 2淘汰 3新品, compared as text.
    /// </summary>
    public enum ItemStatus
    {
        淘汰 = 2
    }
}
