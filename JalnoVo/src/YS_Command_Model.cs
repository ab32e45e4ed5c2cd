using System.ComponentModel;

namespace JalnoVo
{
    /// <summary>
    /// Message ids for order events, running from 6001 to 6009; they must stay clear of other
    /// message ids on the same window.
    /// </summary>
    public enum YSHandleMSG
    {
        /// <summary>
        /// New order.
        /// </summary>
        MSGId_OrderNew = 6001,     //新订单
        /// <summary>
        /// Part of an order returned.
        /// </summary>
        MSGId_OrderPartRefund=6002,//订单部分退货
        /// <summary>
        /// Whole order returned.
        /// </summary>
        MSGId_OrderRefund=6003,    //订单退货
        /// <summary>
        /// Order cancelled.
        /// </summary>
        MSGId_OrderCancel=6004,    //订单取消
        /// <summary>
        /// Commission and points.
        /// </summary>
        MSGId_OrderServiceFee=6005,//提成及积分
        /// <summary>
        /// Upload to the ERP.
        /// </summary>
        MSGId_OrderAddERP=6006,    //上传ERP
        /// <summary>
        /// Print the shipping label.
        /// </summary>
        MSGId_SortPrint=6007,      //面单打印
        /// <summary>
        /// Change a goods quantity.
        /// </summary>
        MSGId_OrderItemChange=6008,  // 修改商品数量
        /// <summary>
        /// Order confirmed as complete.
        /// </summary>
        MSGId_OrderFinish=6009      //订单确认完成
       
    }
    /// <summary>
    /// Where an advert is shown.
    /// </summary>
    public enum EvtatixAdvertType
    {
        /// <summary>
        /// Customer facing second screen.
        /// </summary>
        DoubleScreen = 0,   //双屏
        /// <summary>
        /// Printed receipt.
        /// </summary>
        TicketPrint = 1,    //小票
        /// <summary>
        /// Advert space outside the running program.
        /// </summary>
        OutSoft = 2,
        /// <summary>
        /// Advert space inside the running program.
        /// </summary>
        Softing = 3,
    }
    /// <summary>
    /// Sale types. The letter names are codes and the Description gives their meaning. The values
    /// skip 12, so renumbering or inserting a member would change any stored numbers.
    /// </summary>
    public enum eSellway
    {
        
        /// <summary>
        /// 销售: sale.
        /// </summary>
        [Description("销售")]
        A=1,
        /// <summary>
        /// 退货: return.
        /// </summary>
        [Description("退货")]
        B=2,
        /// <summary>
        /// 赠送: gift.
        /// </summary>
        [Description("赠送")]
        C=3,
        /// <summary>
        /// 找零: change.
        /// </summary>
        [Description("找零")]
        D=4,
        /// <summary>
        /// 托收: collection.
        /// </summary>
        [Description("托收")]
        E=5,
        /// <summary>
        /// 退订金: deposit refund.
        /// </summary>
        [Description("退订金")]
        F=6,
        /// <summary>
        /// 充值: recharge.
        /// </summary>
        [Description("充值")]
        G=7,
        /// <summary>
        /// 反充: reverse recharge.
        /// </summary>
        [Description("反充")]
        H=8,
        /// <summary>
        /// 挂账回款: repayment of a credit account; its letter is L but its value is 9.
        /// </summary>
        [Description("挂账回款")]
        L=9,
        /// <summary>
        /// 要货申请: stock request; its letter is Y with value 10.
        /// </summary>
        [Description("要货申请")]
        Y=10,
        /// <summary>
        /// 批发销售: wholesale.
        /// </summary>
        [Description("批发销售")]
        P=11,
        /// <summary>
        /// 券包销售: coupon pack sale; its value is 13, and 12 is not used.
        /// </summary>
        [Description("券包销售")]
        R=13,
    }
}
