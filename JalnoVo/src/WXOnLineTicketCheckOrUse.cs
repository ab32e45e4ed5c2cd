using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// 验证线上优惠券
    /// </summary>
    [Serializable]
    public class WXOnLineTicketCheckOrUse
    {
        /// <summary>
        /// 会员号
        /// </summary>
        public string custID { get; set; }
        /// <summary>
        /// 优惠券号
        /// </summary>
        public string ticket_no { get; set; }
        /// <summary>
        /// 验签
        /// </summary>
        public string sign { get; set; }
        /// <summary>
        ///使用门店
        /// </summary>
        public string useBranchNo { get; set; }

        /// <summary>
        /// 使用花费
        /// </summary>
        public int useCost { get; set; }

        /// <summary>
        /// 商品列表
        /// </summary>
        public List<TicketItemInfo> Items { get; set; }
    }

    /// <summary>
    /// 预约线上优惠券
    /// </summary>
    [Serializable]
    public class WXOnLineTicketPreUse
    {
        /// <summary>
        /// 优惠券号
        /// </summary>
        public string ticket_no { get; set; }
        /// <summary>
        /// 会员号
        /// </summary>
        public string custid { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string sheetno { get; set; }
        /// <summary>
        ///使用门店
        /// </summary>
        public string useBranchNo { get; set; }
        /// <summary>
        /// 使用花费
        /// </summary>
        public int useCost { get; set; }

        /// <summary>
        /// 商品列表
        /// </summary>
        public List<TicketItemInfo> Items { get; set; }
    }

    /// <summary>
    /// 取消预约
    /// </summary>
    [Serializable]
    public class WXOnLineTicketCancelPreUse
    {
        /// <summary>
        /// 优惠券号
        /// </summary>
        public string ticket_no { get; set; }
        /// <summary>
        /// 会员号
        /// </summary>
        public string custID { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string sheetno { get; set; }
        /// <summary>
        ///使用门店
        /// </summary>
        public string useBranchNo { get; set; }
    }

    /// <summary>
    /// 需要线上验证的信息
    /// </summary>
    [Serializable]
    public class TicketItemInfo
    {
        /// <summary>
        /// 品类编码
        /// </summary>
        public string itemClsNo { get; set; }

        /// <summary>
        /// 孤品编码
        /// </summary>
        public string itemNo { get; set; }
        /// <summary>
        /// 孤品总金额
        /// </summary>
        public double itemTotalAmount { get; set; }

        /// <summary>
        /// 是否可打折
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        /// 线下使用的编号
        /// </summary>
        public string OfflineItemNo { get; set; }
    }

    /// <summary>
    /// 优惠卷详细信息
    /// </summary>
    [Serializable]
    public class TicketInfo
    {
        /// <summary>
        /// 优惠券ID
        /// </summary>
        public int FlowTicketId { get; set; }

        /// <summary>
        /// 会员号
        /// </summary>
        public string CustId { get; set; }
        /// <summary>
        /// 优惠券号
        /// </summary>
        public string TicketNo { get; set; }
        /// <summary>
        /// 优惠券编码
        /// </summary>
        public string TicketClsNo { get; set; }

        /// <summary>
        /// 优惠卷类型  CASH|DISCOUNT|GIFT
        /// </summary>
        public string TicketClsType { get; set; }
        /// <summary>
        /// 优惠券类型名称
        /// </summary>
        public string TicketClsTypeName
        {
            get
            {
                // The literal is placed first so a null TicketClsType gives false rather than
                // throwing. Null or any other value ends up as a gift coupon.
                if ("DISCOUNT".Equals(TicketClsType))
                {
                    return "折扣券";
                }
                if ("CASH".Equals(TicketClsType))
                {
                    return "现金券";
                }
                // Unlike WxVipTicket.TicketClsTypeName, this never returns an empty string and
                // compares by exact case.
                return "礼品券";
            }
        }

        /// <summary>
        /// 优惠卷名称
        /// </summary>
        public string TicketClsName { get; set; }
        /// <summary>
        /// 优惠卷折扣
        /// </summary>
        public string CardAmt { get; set; }

        /// <summary>
        /// 最低消费
        /// </summary>
        public string Least_cost { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDate { get; set; }
        /// <summary>
        /// 优惠卷生效开始时间
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 优惠卷生效结束时间
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 优惠卷状态
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 用户openId
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// 礼品券描述
        /// </summary>
        public string GiftDesc { get; set; }

        /// <summary>
        /// 折价价格
        /// </summary>
        public double CostAmount { get; set; }
        /// <summary>
        /// 国际码
        /// </summary>
        public string GoodsBarCode { get; set; }

        /// <summary>
        /// /孤品内部编码
        /// </summary>
        public string IntlBarCode { get; set; }

    }

    /// <summary>
    /// 消费请求返回消息
    /// </summary>
    [Serializable]
    public class WXOnLineReturnInfo
    {
        /// <summary>
        /// 是否执行成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 错误编码
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// 查询返回的券值
        /// </summary>
        public TicketInfo ticketInfo { get; set; }

        /// <summary>
        /// 优惠后的金额
        /// </summary>
        public double CostAmount { get; set; }

        /// <summary>
        /// 按金额使用时，传输的商品编码
        /// </summary>
        public string ApplyItems { get; set; }
    }

    /// <summary>
    /// 预约券返回值
    /// </summary>
    [Serializable]
    public class WXPreUseReturnInfo
    {
        /// <summary>
        /// 返回结果 TRUE 操作成功(取消或者验证或者预约)
        /// </summary>
        public bool data { get; set; }

        /// <summary>
        /// 扩展信息
        /// </summary>
        public string extInfo { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码（0为无异常）
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 具体错误信息（如果有错误的话）
        /// </summary>
        public string errmsg { get; set; }

        /// <summary>
        /// IsOk
        /// </summary>
        public bool IsOk { get; set; }
    }

    /// <summary>
    ///  品类或者单品验证
    /// </summary>
    [Serializable]
    public class ApplyItem
    {
        /// <summary>
        /// 品类编码
        /// </summary>
        public string ItemClsNo { get; set; }
        /// <summary>
        /// 线下编码
        /// </summary>
        public string OfflineItemNo { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal ItemTotalAmount { get; set; }

        /// <summary>
        /// 优惠后金额
        /// </summary>
        public decimal ItemTotalAmountDiscount { get; set; }
        /// <summary>
        /// 可不可以传输
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        /// 使用的编码
        /// </summary>
        public string ItemKey { get; set; }
    }

    /// <summary>
    /// 品类或者单品验证/可使用优惠券查询
    /// </summary>
    [Serializable]
    public class WXOnLineTicketByItemSend
    {
        /// <summary>
        ///  会员id
        /// </summary>
        public string custID { get; set; }

        /// <summary>
        /// 微信源ID
        /// </summary>
        public string openId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        public string useBranchNo { get; set; }

        /// <summary>
        /// 0 线上验券 1线下验券 
        /// </summary>
        public int fromOnlineOrOffline { get; set; }

        /// <summary>
        /// 商品列表
        /// </summary>
        public List<TicketItemInfo> Items { get; set; }


    }

    /// <summary>
    /// 小猪点单是否有自己的储值会员
    /// </summary>
    [Serializable]
    public class EvtatixPayIsVipResult
    {
        /// <summary>
        /// 返回结果 TRUE 有会员 FALSE 无会员
        /// </summary>
        public string data { get; set; }

        /// <summary>
        /// 扩展信息
        /// </summary>
        public string extInfo { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码（0为无异常）
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 具体错误信息（如果有错误的话）
        /// </summary>
        public string errmsg { get; set; }
    }

    /// <summary>
    /// 线上返回券值
    /// </summary>
    [Serializable]
    public class WXOnLineTicketByItemResult
    {
        /// <summary>
        /// 返回结果
        /// </summary>
        public List<WXOnLineTicketByItem> data { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码（0为无异常）
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 具体错误信息（如果有错误的话）
        /// </summary>
        public string errmsg { get; set; }

        /// <summary>
        /// IsOk
        /// </summary>
        public bool IsOk { get; set; }

    }

    /// <summary>
    /// 优惠券返回值
    /// </summary>
    [Serializable]
    public class WXOnLineTicketByItem
    {
        /// <summary>
        /// 返回码(0:表示没有异常;-1:表示有异常)
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 优惠价格
        /// </summary>
        public double CostAmount { get; set; }

        /// <summary>
        /// 返回扩展信息(返回码为-1时表示异常息)
        /// </summary>
        public string ExtInfo { get; set; }

        /// <summary>
        /// 优惠券信息
        /// </summary>
        public TicketInfo Message { get; set; }
    }
}
