using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 商品条码单位基础信息参数操作对象
    /// </summary>
    [DataContract]
    public class ItemBarcodeUnitEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }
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
        /// 条码名称
        /// </summary>
        [DataMember]
        public string BarcodeName { get; set; }
        /// <summary>
        /// 单位编号
        /// </summary>
        [DataMember]
        public string UnitId { get; set; }
        /// <summary>
        /// 转换率
        /// </summary>
        [DataMember]
        public double UnitFactor { get; set; }
        /// <summary>
        /// 功能:A新建,E修改
        /// </summary>
        [DataMember]
        public string Func { get; set; }
        /// <summary>
        /// 销售价格
        /// </summary>
        [DataMember]
        public double SalesPrice { get; set; }
        /// <summary>
        /// 零售价格
        /// </summary>
        [DataMember]
        public double RetailPrice { get; set; }
        /// <summary>
        /// 进货价格
        /// </summary>
        [DataMember]
        public double PurchasePrice { get; set; }
        /// <summary>
        /// 配送价格
        /// </summary>
        [DataMember]
        public double DeliveryPrice { get; set; }
        /// <summary>
        /// 最低零售价
        /// </summary>
        [DataMember]
        public double MinRetailPrice { get; set; }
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
        /// 商品订货标志Y标志N不标志
        /// </summary>
        [DataMember]
        public string PurchaseFlag { get; set; }
        /// <summary>
        /// 配送标志
        /// </summary>
        [DataMember]
        public string DistributeFlag { get; set; }
        /// <summary>
        /// 最近进价
        /// </summary>
        [DataMember]
        public double LastPurchasePrice { get; set; }
    }
}
