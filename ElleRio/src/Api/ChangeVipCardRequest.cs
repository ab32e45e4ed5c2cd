/*
 * Request for swapping cards that names the new and old card ids, dispensing branch, operator, fee
 * and duty time; every value, including Poundage, is a string.
 */
using System.Xml.Serialization;

namespace ElleRio.Api
{
    /// <summary>
    /// 换卡
    /// </summary>
    public class ChangeVipCardRequest
    {
        public string NewVipId { get; set; }
        public string OldVipId { get; set; }
        public string DispenseBranch { get; set; }
        public string OperId { get; set; }
        public string Poundage { get; set; }
        /// <summary>
        /// 值班时间
        /// </summary>
        public string DutyTime { get; set; }
    }
}
