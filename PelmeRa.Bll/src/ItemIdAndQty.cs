using System.Runtime.Serialization;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品编码和实盘数量
    /// </summary>
    [DataContract]
    public class ItemIdAndQty
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }

        /// <summary>
        /// 实盘数量
        /// </summary>
        [DataMember]
        public double ActualQty { get; set; }

    }
}
