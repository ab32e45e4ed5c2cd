using System.Collections.Generic;

namespace ElleRio.Api
{
    /// <summary>
    /// Ties a member, branch and operator to one promotion and its sheet id; Gift is a list, so
    /// several gift items can go in one call.
    /// </summary>
    public class VipPointExchangeRequest
    {
        /// <summary>
        /// 会员编号
        /// </summary>
        public string VipId { get; set; }

        /// <summary>
        /// 操作店铺代码
        /// </summary>
        public string BranchId { get; set; }

        /// <summary>
        /// 操作人编号
        /// </summary>
        public string OperId { get; set; }

        /// <summary>
        /// 积分换积分对象
        /// </summary>
        public VipPointPromotionEntity PromotionObj { get; set; }

        /// <summary>
        /// 积分换积分ID
        /// </summary>
        public string RTSheetId { get; set; }

        /// <summary>
        /// 可换取积分换礼对象
        /// </summary>
        public List<GiftItem> Gift { get; set; }
    }
}
