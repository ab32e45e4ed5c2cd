using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 促销单. Filled from the first table of WCF_Pr_Get_Promotion; the other tables are hung on it
    /// by SheetId = Id.
    /// </summary>
    [DataContractAttribute]
    public class PromotionEntity
    {
        [DataMemberAttribute]
        public string Id { get; set; }
        /// <summary>
        /// 促销明细
        /// </summary>
        [DataMemberAttribute]
        public List<PromotionEntryEntity> Details { get; set; }
        /// <summary>
        /// 促销时间
        /// </summary>
        [DataMemberAttribute]
        public List<PromotionDayEntity> Days { get; set; }
        /// <summary>
        /// 外品促销
        /// </summary>
        [DataMemberAttribute]
        public List<PromotionOutSideItemEntity> OutsideItems { get; set; }
        /// <summary>
        /// 单品促销规则
        /// </summary>
        [DataMemberAttribute]
        public List<PromotionRulesEntry> RuleDetails { get; set; }
        /// <summary>
        /// 会员赠券级别
        /// </summary>
        [DataMemberAttribute]
        public List<SheetVipClsGrantEntity> VipClsDetails { get; set; }
        /// <summary>
        /// 满赠/买赠促销商品
        /// </summary>
        [DataMemberAttribute]
        public List<PromotionGiftsEntity> PromoGifts { get; set; }
    }

    /// <summary>
    /// 促销明细
    /// </summary>
    [DataContractAttribute]
    public class PromotionEntryEntity
    {
        [DataMemberAttribute]
        public string SheetId { get; set; }
    }

    /// <summary>
    /// 促销时间
    /// </summary>
    [DataContractAttribute]
    public class PromotionDayEntity
    {
        [DataMemberAttribute]
        public string SheetId { get; set; }
    }
}
