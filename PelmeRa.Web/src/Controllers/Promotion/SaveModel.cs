using PelmeRa.Model;
using PelmeRa.Web.Models.Promotion;
using System.Collections.Generic;
using System.Web;

namespace PelmeRa.Web.Controllers.Promotion
{
    /// <summary>
    /// 保存实体类
    /// </summary>
    public class SaveModel
    {
        /// <summary>
        /// 条件数据
        /// </summary>
        public VipGroupSettingCondiModel ConditionData { get; set; }

        /// <summary>
        /// 满赠方式 -实体类
        /// </summary>
        public List<PrecisionMarketingGift> GiftList { get; set; }
        /// <summary>
        /// 精准营销实体类
        /// </summary>
        public PrecisionMarketing Entity { get; set; }
        /// <summary>
        /// Whether the campaign should be approved right away as part of this save.
        /// </summary>
        public bool IsApprove { get; set; }
    }
}
