/*
 * POS batch request carrying pay and check-account flow entities together with branch, operator,
 * date, key and duty time, all as strings; Retail_PayAccount_Flag is also a string code rather
 * than a number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElleRio.Api
{
    public class InsertPayAndCheckAccountFlowByPosRequest
    {
        public List<BaseInfo.PayAndCheckAccountFlowEntity> List { get; set; }

        public String BranchId { get; set; }

        public String OperId { get; set; }

        public String Date { get; set; }

        public String Key { get; set; }

        public String DutyTime { get; set; }

        /// <summary>
        /// 缴存款标志  0：正常发送  1：清除缴存款入库  9：重发
        /// </summary>
        public String Retail_PayAccount_Flag { get; set; }
    }
}
