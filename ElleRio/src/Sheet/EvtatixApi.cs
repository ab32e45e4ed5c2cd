using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace ElleRio.Sheet
{
    //ssc 1240 原：ElleRio/OrderVo.cs
    [DataContract]
    public class EvtatixOrderItemRefundVoEntity
    {
        /// <summary>
        /// A refunded line item from the online ordering platform. Member names are lower camel
        /// case because they must match the platform's JSON field names. Renaming them changes the
        /// wire names.
        /// </summary>
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string appSkuId { get; set; }
        [DataMember]
        public string appFoodCode { get; set; }
        [DataMember]
        public double boxNum { get; set; }
        [DataMember]
        public double boxPrice { get; set; }
        /// <summary>
        /// A whole-unit int count, while boxNum is a double, so the two quantities are not
        /// interchangeable.
        /// </summary>
        [DataMember]
        public int count { get; set; }
        [DataMember]
        public string foodName { get; set; }
        [DataMember]
        public string foodProperty { get; set; }
        [DataMember]
        public double foodPrice { get; set; }
        [DataMember]
        public string orderId { get; set; }
        [DataMember]
        public double originFoodPrice { get; set; }
        [DataMember]
        public string refundId { get; set; }
        [DataMember]
        public double refundPrice { get; set; }
        [DataMember]
        public string skuId { get; set; }
        [DataMember]
        public string spec { get; set; }
    }

    [DataContract]
    public class EvtatixOrderRefundVoEntity
    {
        /// <summary>
        /// The remark gives id as an int column, but it is carried as a string, so numeric ids pass
        /// through as text.
        /// </summary>
        [DataMember]
        public string id { get; set; }//id	int(11) NOT NULL				ID
        [DataMember]
        public string createTime { get; set; }//createTime	datetime NULL	CURRENT_TIMESTAMP		创建时间
        /// <summary>
        /// The meaning is inverted from what the name suggests: 0 means valid and 1 means invalid.
        /// Because it is a non-nullable int, an absent value deserializes as 0 and is read as
        /// valid.
        /// </summary>
        [DataMember]
        public int effective { get; set; }//effective	int(11) NULL			是否有效(0-有效;1-无效)
        /// <summary>
        /// foodDetail is a JSON array held as raw text and is not parsed into objects.
        /// orderItemRefundVoList carries the structured lines.
        /// </summary>
        [DataMember]
        public string foodDetail { get; set; }//foodDetail	text NULL				单品列表 text 类型 [{ "name": "菜品名称（400ï¼‰", "dishesid": "菜品ID（12）", "skudesc": "菜品属性(l422)", "price": 100 , "number":10}]
        [DataMember]
        public string modifyTime { get; set; }//modifyTime	datetime NULL	CURRENT_TIMESTAMP		修改时间
        [DataMember]
        public double money { get; set; }//money	decimal(15,2) NULL			退款金额
        [DataMember]
        public string orderId { get; set; }//orderId	int(11) NULL			下单端ID
        [DataMember]
        public List<EvtatixOrderItemRefundVoEntity> orderItemRefundVoList { get; set; }//	List				退款单品列表
        [DataMember]
        public string reason { get; set; }//reason	varchar(2085) NULL				申请退款原因
        [DataMember]
        public string shopAdminId { get; set; }//shopAdminId	int(11) NOT NULL StaffÀID		门店回复退款申请人ID
        [DataMember]
        public string shopReason { get; set; }//shopReason	varchar(2085) NULL				商家对退货的回馈
        [DataMember]
        public double shopReceiptAmount { get; set; }//shopReceiptAmount	decimal(15,2) NULL			实收退款金额
        [DataMember]
        public string storeId { get; set; }//storeId	int(11) NULL			门店ID
        [DataMember]
        public string thirdOrderId { get; set; }//thirdOrderId	varchar(200) NULL				第三方单号
        /// <summary>
        /// The column is noted as int(11) but is carried as a double, so whole counts arrive as
        /// values such as 3.0.
        /// </summary>
        [DataMember]
        public double total { get; set; }//total	int(11) NULL			退款购买食品的总数量
        [DataMember]
        public double totalMoney { get; set; }//totalMoney	decimal(15,2) NULL			退款总金额
        /// <summary>
        /// type is the refund-status code listed in the remark, carried as a string. The remark
        /// also describes wmTypeId, the platform type that the next member holds.
        /// </summary>
        [DataMember]
        public string type { get; set; }//type	int(11) NULL			退款类型 0 用户申请退款 1门店接受用户退款申请 2 用户撤销退款请求 3门店拒绝退款申请 4 系统拒绝退款手动退款 已废弃 6申请成功后客户端调用已废弃 6 用户退款流程中申请退款客户端调用位置 7其他订单取消不通知客户端 8用户退款成功客户端调用位置 9 部分退款流程中，申请退款客户端调用位置 10 门店发起退款 11门店接受退款退款成功客户端调用位置 12门店拒绝退款已废弃 13 部分退款官方渠道处理中不存在退款单不存在原订单 14 部分退款 wmTypeId	int(11) NULL			退款门店类型1饿了么  401百度外卖   1025 外卖小程序
        [DataMember]
        public string wmTypeId { get; set; }
    }

    /// <summary>
    /// A payment-channel record from the online ordering platform. payProportion is the settlement
    /// ratio, held as a double.
    /// </summary>
    [DataContract]
    public class EvtatixPalyAisleEntity
    {
        /// <summary>
        /// 渠道编码
        /// </summary>
        [DataMember]
        public string channelCode { get; set; }
        /// <summary>
        /// custId and funType pass through unchanged and are not interpreted here.
        /// </summary>
        [DataMember]
        public string custId { get; set; }
        [DataMember]
        public string funType { get; set; }
        /// <summary>
        /// 结算比例
        /// </summary>
        [DataMember]
        public double payProportion { get; set; }
        /// <summary>
        /// 跳转状态	
        /// 可选，int类型，仅在查询最新价格模版条件查询时使用。0：跳转至生效中的价格列表；1：跳转至待生效的价格列表。
        /// </summary>
        [DataMember]
        public int strategySwitch { get; set; }
        /// <summary>
        /// validityDate is a non-nullable DateTime, so a missing value deserializes as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime validityDate { get; set; }
    }
}
