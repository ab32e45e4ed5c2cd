/*
 * Wraps a reply, with string code, message and error message, around an ErpQueryByCustIdResult
 * payload. Both classes are plain serializable property holders.
 */
using System;

namespace JalnoVo
{
    [Serializable]
    public class RegApiTransResult
    {
        public string code { get; set; }
        public string msg { get; set; }
        public string errorMsg { get; set;}
        /// <summary>
        /// Stays null unless set or filled by a deserializer, so check it before reading its
        /// fields.
        /// </summary>
        public ErpQueryByCustIdResult data { get; set; }
    }

    [Serializable]
    public class ErpQueryByCustIdResult
    {
        public string channelCode { get; set; }
        public string custId { get; set; }
        public Double payProportion { get; set; }
        public string validityDate { get; set; }
        public Double strategySwitch { get; set; }
        public string funType { get; set; }
    }
}
