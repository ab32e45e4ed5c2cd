/*
 * Card merge request naming the main card id and balance, the child card ids, branch, operator and
 * duty time, all as strings.
 */
using System;
using System.Xml.Serialization;

namespace ElleRio.Api
{
    /// <summary>
    /// 合卡
    /// </summary>
    public class MergeVipCardRequest
    {
        public String MainVipId { get; set; }
        /// <summary>
        /// The main card balance travels as a string, so any numeric comparison needs it parsed
        /// first.
        /// </summary>
        public String MainVipBalance { get; set; }
        /// <summary>
        /// 子卡之间 已竖线隔开
        /// </summary>
        public String ChildVipIds { get; set; }
        public String BranchId { get; set; }
        public String OperId { get; set; }
        /// <summary>
        /// 值班时间
        /// </summary>
        public String DutyTime { get; set; }
    }
}
