using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 品牌参数
    /// </summary>
    [DataContract]
    public class ItemBrandEntity
    {
        /// <summary>
        /// 品牌编号
        /// </summary>
        [DataMember]
        public string ItemBrandId { get; set; }
        /// <summary>
        /// 品牌名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 销售价加码率
        /// </summary>
        [DataMember]
        public double SalesPriceRate { get; set; }
        /// <summary>
        /// 零售价加码率
        /// </summary>
        [DataMember]
        public double RetailPriceRate { get; set; }
        /// <summary>
        /// 配送价加码率
        /// </summary>
        [DataMember]
        public double DeliveryPriceRate { get; set; }
        /// <summary>
        /// 会员价加码率
        /// </summary>
        [DataMember]
        public double VipPriceRate { get; set; }
        /// <summary>
        /// 功能:A新建,E修改
        /// </summary>
        [DataMember]
        public string Func { get; set; }
    }
}
