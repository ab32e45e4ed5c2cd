/*
 * Models an online ticket query result: a code plus a list of WxVipTicket entries, each turning
 * its raw type and CardAmt into display text through two read-only properties.
 */
using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// 线上 券值
    /// </summary>
    [Serializable]
    public class WxVipTicketsReturnInfo
    {
        /// <summary>
        /// 返回结果
        /// </summary>
        public List<WxVipTicket> data { get; set; }

        /// <summary>
        /// 返回码：如果有错误，返回的代码（0为无异常）
        /// </summary>
        public string code { get; set; }
    }

    /// <summary>
    /// 线上会员优惠券
    /// </summary>
    [Serializable]
    public class WxVipTicket
    {
        /// <summary>
        /// 优惠卷类型  CASH|DISCOUNT|GIFT
        /// </summary>
        public string TicketClsType { get; set; }

        /// <summary>
        /// 优惠卷类型名称
        /// </summary>
        public string TicketClsTypeName
        {
            get
            {
                // A null or empty type gives an empty name, not the gift label.
                if (!string.IsNullOrEmpty(TicketClsType))
                {
                    // Matching here ignores case, so "discount" also counts; any other non-empty
                    // type falls through to the gift label.
                    if (TicketClsType.Equals("DISCOUNT", StringComparison.CurrentCultureIgnoreCase))
                    {
                        return "折扣券";
                    }
                    if (TicketClsType.Equals("CASH", StringComparison.CurrentCultureIgnoreCase))
                    {
                        return "现金券";
                    }
                    else
                    {
                        return "礼品券";
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// 优惠券截止日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 优惠券值  现金券是金额， 折扣券是折扣(公式 AmtShow=(100-CarAmt)/10 ),礼品券 无值
        /// </summary>
        public decimal CardAmt { get; set; }

        /// <summary>
        /// 优惠券值
        /// </summary>
        public string CardAmtText
        {
            get
            {
                if (!string.IsNullOrEmpty(TicketClsType))
                {
                    // Matching here is case-sensitive, so a lowercase "discount" gets empty text
                    // even though its name resolves.
                    if (TicketClsType.Equals("DISCOUNT"))
                    {
                        // CardAmt 15 gives (100 - 15) / 10 = 8.5, shown as "8.5折".
                        return Convert.ToDecimal((new decimal(100) - CardAmt)/new decimal(10)).ToString("0.0") + "折";
                    }
                    else if (TicketClsType.Equals("CASH"))
                    {
                        // Cash tickets show the amount with two decimals, e.g. 20 becomes "20.00".
                        return CardAmt.ToString("0.00");
                    }

                    // Gift and any other types carry no value text.
                    return "";
                }
                return "";
            }
        }
    }
}
