using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// 查询微信服务器会员储值信息
    /// </summary>
    [Serializable]
    public class WXOnLineDeposit
    {
        /// <summary>
        /// 返回结果
        /// </summary>
        public List<WXOnLineDepositDetail> data { get; set; }

        /// <summary>
        /// 扩展信息
        /// </summary>
        public string extInfo { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码（0为无异常）
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码(  0 为正常, 302 为正常（但添加 mac 地址不成功）)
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
    /// 线上查询会员储值信息详细
    /// </summary>
    [Serializable]
    public class WXOnLineDepositDetail
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 会员号
        /// </summary>
        public int CustID { get; set; }
        /// <summary>
        /// 卡类型（活动编号）
        /// </summary>
        public string CardType { get; set; }
        /// <summary>
        /// 卡类型(活动名称)
        /// </summary>
        public string CardTypeName { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        public double RechargeAmount { get; set; }
        /// <summary>
        /// 赠送类型 (0 无赠送, 1 按比例赠送 , 2 区间赠送)
        /// </summary>
        public string GiftType { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public double GiftAmount { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public double Discount { get; set; }
        /// <summary>
        /// 赠送积分
        /// </summary>
        public double GiftIntegral { get; set; }
        /// <summary>
        /// 赠送的劵（多个劵以"｜"分割）
        /// </summary>
        public string GiftNo { get; set; }
        /// <summary>
        /// 客户劵名称
        /// </summary>
        public string GiftName { get; set; }
        /// <summary>
        /// 创建者
        /// </summary>
        public string CreateBy { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateDT { get; set; }
        /// <summary>
        /// 上次更新人
        /// </summary>
        public string UpdateBy { get; set; }
        /// <summary>
        /// 上次更新时间
        /// </summary>
        public string UpdateDT { get; set; }
        /// <summary>
        /// 门店
        /// </summary>
        public string BranchNo { get; set; }
        /// <summary>
        /// 优惠券详细列表,当存在时，增加相应的优惠券
        /// </summary>
        public List<WxOnlineGiftInfo> GiftNoList
        {
            // GiftNo holds JSON text for a list of coupon entries; it is parsed again on every
            // read, so each call returns a new list and costs a full deserialise.
            get
            {
                // Null or empty GiftNo means no gifted coupons, and the result is null, not an
                // empty list.
                if (string.IsNullOrEmpty(GiftNo))
                {
                    return null;
                }
                // Any parse failure, for example a plain coupon-number string rather than JSON, is
                // swallowed and also gives null, so callers cannot tell bad data from no coupons.
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<WxOnlineGiftInfo>>(GiftNo);
                }
                catch
                {
                    return null;
                }

            }
        }
    }

    /// <summary>
    /// 赠送优惠券详细
    /// </summary>
    [Serializable]
    public class WxOnlineGiftInfo
    {
        /// <summary>
        /// 优惠编码
        /// </summary>
        public string TicketClsNo { get; set; }

        /// <summary>
        /// 优惠劵名称
        /// </summary>
        public string TicketClsName { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        public double Qty { get; set; }

    }


}
