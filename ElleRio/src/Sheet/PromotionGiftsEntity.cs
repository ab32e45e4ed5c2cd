using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 促销赠送 , 台湾解决方案版 , MySQL表中没有建相应的字段 , 所以放OnLine
    /// </summary>
    [DataContractAttribute]
    public class PromotionGiftsEntity
    {
        #region 属性

        /// <summary>
        /// 流水号
        /// </summary>
        [DataMemberAttribute]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [DataMemberAttribute]
        public string SheetId { get; set; }
        /// <summary>
        /// 赠送优惠劵类型
        /// </summary>
        [DataMemberAttribute]
        public string GiftTicketClsId { get; set; }
        /// <summary>
        /// 赠送优惠劵有效期标识
        /// </summary>
        [DataMemberAttribute]
        public string GiftValidPeriodFlag { get; set; }
        /// <summary>
        /// 赠送优惠劵开始日期
        /// </summary>
        [DataMemberAttribute]
        public string GiftBeginDate { get; set; }
        /// <summary>
        /// 赠送优惠劵结束日期
        /// </summary>
        [DataMemberAttribute]
        public string GiftEndDate { get; set; }
        /// <summary>
        /// 赠送优惠劵开始有效天数
        /// </summary>
        [DataMemberAttribute]
        public string GiftBeginValidDays { get; set; }
        /// <summary>
        /// 赠送优惠劵有效天数
        /// </summary>
        [DataMemberAttribute]
        public string GiftValidDays { get; set; }
        /// <summary>
        /// 赠送数量
        /// </summary>
        [DataMemberAttribute]
        public int GiftNumber { get; set; }
        /// <summary>
        /// 赠送数量上限
        /// </summary>
        [DataMemberAttribute]
        public int MaxGiftNumber { get; set; }

        #endregion
    }
}
