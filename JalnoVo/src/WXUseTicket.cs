using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// Request to redeem a coupon against a sheet. useCost is decimal, but the matching result's
    /// costAmount is double, so amounts passed between them change numeric type.
    /// </summary>
    [Serializable]
    public class WXUseTicket
    {
        /// <summary>
        /// 卡券Id
        /// </summary>
        public string ticket_no { get; set; }

        /// <summary>
        /// 单据Id
        /// </summary>
        public string sheetno { get; set; }

        /// <summary>
        /// 会员号,如果为空,默认为0
        /// </summary>
        public string custID { get; set; }

        /// <summary>
        /// 核销门店,可以为核销门店对应的门店编号,也可以为核销门店对应的POS机设备编号
        /// </summary>
        public string useBranchNo { get; set; }

        /// <summary>
        /// 消费金额,非外卖单需传入消费金额
        /// </summary>
        public decimal useCost { get; set; }
        //true 是线上，false 是线下
        public bool FromOnlineOrOffline { get; set; }

        /// <summary>
        /// Both flags default to false when they are left out of the payload.
        /// </summary>
        public bool isSpecialHandle { get; set; }

        /// <summary>
        /// Stays null, not empty, when never assigned.
        /// </summary>
        public List<TicketItemInfo> Items { get; set; }
    }
	
	/// <summary>
	/// Result of a coupon redemption. Code is a string, so success must be tested against "0" as
	/// text, not as a number.
	/// </summary>
	[Serializable]
    public class WXUseTicketReturnInfo
    {
        /// <summary>
        /// 券核销,0为成功消费券.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 可打折金额
        /// </summary>
        public double costAmount { get; set; }

        /// <summary>
        /// 扩展消费信息
        /// </summary>
        public string extInfo { get; set; }
        
    }

}
