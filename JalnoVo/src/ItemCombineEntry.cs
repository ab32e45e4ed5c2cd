using System;

namespace JalnoVo
{
    /// <summary>
    /// Serializable so combo membership lists can be copied whole.
    /// </summary>
    [Serializable]
    public class ItemCombineEntry
    {
        /// <summary>
        /// 套餐商品编号
        /// </summary>
        public string CombineId { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string ItemId { get; set; }
    }
}
