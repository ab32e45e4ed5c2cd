/*
 * Maps one row of the GiftTicketActivityEntry table, which is a single ticket issued under a
 * gift-ticket activity. The row holds the coupon number, the member, the send date, the validity
 * window and the SMS and WeChat send flags. StatusName is not stored: it is read as the Name of
 * the GiftCertificateStatus dictionary row that matches Status.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model.Promotion
{
    /// <summary>
    /// The dictionary join is a left join, so an entry whose Status has no dictionary row still
    /// loads, but without a StatusName.
    /// </summary>
    [Table("GiftTicketActivityEntry"), JoinTables(" left join Dict:GiftCertificateStatus b on b.id = a.Status "), Desc("发券活动子表")]
    public class GiftTicketActivityEntryM : Entity
    {
        #region 基础属性
        /// <summary>
        /// 流水号
        /// </summary>
        [PK, Desc("流水号")]
        public int FlowId { get; set; }
        /// <summary>
        /// 活动编码
        /// </summary>
        [Desc("活动编码")]
        public string SheetId { get; set; }
        /// <summary>
        /// 券号
        /// </summary>
        [Desc("券号")]
        public string GiftTicketId { get; set; }
        /// <summary>
        /// 礼券状态
        /// </summary>
        [Desc("礼券状态")]
        public string Status { get; set; }
        /// <summary>
        /// 礼券状态
        /// </summary>
        [Desc("礼券状态"), Derive("b.Name")]
        public string StatusName { get; set; }

        /// <summary>
        /// 发放日期
        /// </summary>
        [Desc("发放日期")]
        public DateTime SendDate { get; set; }

        /// <summary>
        /// 礼券开始有效日期
        /// </summary>
        [Desc("礼券开始有效日期")]
        public DateTime GiftBeginDate { get; set; }

        /// <summary>
        /// 礼券结束有效日期
        /// </summary>
        [Desc("礼券结束有效日期")]
        public DateTime GiftEndDate { get; set; }

        /// <summary>
        /// 会员编码
        /// </summary>
        [Desc("会员编码")]
        public string VipId { get; set; }


        /// <summary>
        /// 短信发送标识
        /// </summary>
        [Desc("短信发送标识")]
        public string SendMessageFlag { get; set; }

        /// <summary>
        /// Like OpenId and Describe below, this property carries Calc and no Desc, and nothing in
        /// this class sets or reads it.
        /// </summary>
        [Calc]
        public string SendTicketToWXFlag { get; set; }
        /// <summary>
        /// 微信发送标识
        /// </summary>
        [Desc("微信发送标识")]
        public string SendWXFlag { get; set; }

        [Calc]
        public string OpenId { get; set; }
        [Calc]
        public string Describe { get; set; }
        #endregion
    }
}
