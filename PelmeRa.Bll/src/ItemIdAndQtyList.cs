using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 用以传入商品编码和数量的数组
    /// </summary>
    [DataContract]
    public class ItemIdAndQtyList
    {
        /// <summary>
        /// 定义一个集合
        /// </summary>
        [DataMember]
        public List<ItemIdAndQty> IList { get; set; }
    }
}
