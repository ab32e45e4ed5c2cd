using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 商品分门店条码单位基础信息参数操作对象
    /// </summary>
    [DataContract]
    public class ItemBarcodeUnitBranchEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        [DataMember]
        public string Barcode { get; set; }
        /// <summary>
        /// 统一进价
        /// </summary>
        [DataMember]
        public double PurchasePrice { get; set; }
        /// <summary>
        /// 统一零售价
        /// </summary>
        [DataMember]
        public double RetailPrice { get; set; }
        /// <summary>
        /// 会员价
        /// </summary>
        [DataMember]
        public double VipPrice { get; set; }
        /// <summary>
        /// 会员价2
        /// </summary>
        [DataMember]
        public double VipPrice2 { get; set; }
        /// <summary>
        /// 会员价3
        /// </summary>
        [DataMember]
        public double VipPrice3 { get; set; }
        /// <summary>
        /// 会员价4
        /// </summary>
        [DataMember]
        public double VipPrice4 { get; set; }
        /// <summary>
        /// 会员价5
        /// </summary>
        [DataMember]
        public double VipPrice5 { get; set; }
        /// <summary>
        /// 最低零售价
        /// </summary>
        [DataMember]
        public double MinRetailPrice { get; set; }
        /// <summary>
        /// 功能:A新建,E修改
        /// </summary>
        [DataMember]
        public string Func { get; set; }
    }
}
