/*
 * Response holding the card entity and two parallel sets of values: ReturnAmt, FinalAmt,
 * ReturnIntegral, FinalIntegral and GiftTicketIds, plus a Vip-prefixed copy of each that matches
 * the Vip fields of OpenCardResult.
 */
using ElleRio.BaseInfo;
using System;

namespace ElleRio.Api
{
    /// <summary>
    /// 开卡赠送非限卡响应
    /// </summary>
    public class OpenNoneMatterCardResponse
    {
        public VipMEntity VipEntity { get; set; }
        public Double ReturnAmt { get; set; }

        public Double FinalAmt { get; set; }

        public Double ReturnIntegral { get; set; }

        public Double FinalIntegral { get; set; }

        public string GiftTicketIds { get; set; }


        public Double VipReturnAmt { get; set; }

        public Double VipFinalAmt { get; set; }
        public Double VipReturnIntegral { get; set; }

        public Double VipFinalIntegral { get; set; }

        public string VipGiftTicketIds { get; set; }


    }
}
