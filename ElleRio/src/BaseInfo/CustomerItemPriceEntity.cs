using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 客户商品表
    /// </summary>
    [Serializable]
    public class CustomerItemPriceEntity
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        [DataMember]
        public string CustomerId { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// 优惠价格
        /// </summary>
        [DataMember]
        public double PreferentialPrice { get; set; }
        /// <summary>
        /// 提成类型
        /// </summary>
        [DataMember]
        public string CommType { get; set; }
    }
}
