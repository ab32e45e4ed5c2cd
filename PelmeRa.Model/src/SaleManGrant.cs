/*
 * Links a user, keyed by OperId so one row per user, to a salesman id.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    public class SaleManGrant : Entity
    {
        /// <summary>
        /// 用户编码
        /// </summary>
        [Desc("用户编码"), PK()]
        public string OperId { get; set; }

        /// <summary>
        /// 业务员编码
        /// </summary>
        [Desc("业务员编码")]
        public string SalesManId { get; set; }
    }
}
