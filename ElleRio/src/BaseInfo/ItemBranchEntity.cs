using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// 商品分门店基础信息参数操作对象
    /// </summary>
    [DataContract]
    public class ItemBranchEntity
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
        /// 零售价
        /// </summary>
        [DataMember]
        public double RetailPrice { get; set; }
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
        /// 功能:A新建,E修改
        /// </summary>
        [DataMember]
        public string Func { get; set; }

        /// <summary>
        /// The barcode of the branch row. Together with BranchId and ItemId it says which item and
        /// which unit the prices on this record are for. Barcode, UnitBarcodeFlag, PurchasePrice,
        /// SalesPrice, DeliveryPrice and ItemStatus were added after Func. The
        /// DataContractSerializer orders members by name when no Order is set, so their place here
        /// does not change the wire format.
        /// </summary>
        [DataMember]
        public string Barcode { get; set; }

        /// <summary>
        /// A flag stored as a string, like the other flags of these records. It comes together with
        /// Barcode, so any reader must treat null the same as an empty value.
        /// </summary>
        [DataMember]
        public string UnitBarcodeFlag { get; set; }

        /// <summary>
        /// 进价
        /// </summary>
        [DataMember]
        public double PurchasePrice { get; set; }

        /// <summary>
        /// 销售价
        /// </summary>
        [DataMember]
        public double SalesPrice { get; set; }

        /// <summary>
        /// 配送价
        /// </summary>
        [DataMember]
        public double DeliveryPrice { get; set; }

        /// <summary>
        /// 商品状态
        /// </summary>
        [DataMember]
        public string ItemStatus { get; set; }
    }
}
