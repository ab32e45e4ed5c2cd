/*
 * Maps the gift coupons a promotion sheet hands out: the coupon class, the count, the per-order
 * cap and the validity settings. A join adds the coupon class name.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Table("PromotionGifts")]
    [JoinTables(JoinString)]
    [Desc("促销赠券")]
    public class PromotionGifts : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("促销单号")]
        public string SheetId { get; set; }

        [Desc("礼券类别编码")]
        public string GiftTicketClsId { get; set; }

        [Derive("b.Name")]
        [Desc("礼券类别名称")]
        public string GiftTicketClsName { get; set; }

        [Desc("张数")]
        public int GiftNumber { get; set; }

        [Desc("每单限送张数")]
        public int MaxGiftNumber { get; set; }

        /// <summary>
        /// A flag sits beside two ways of setting validity: fixed begin and end dates, or a start
        /// offset and a day count. This class does not choose between them.
        /// </summary>
        [Desc("礼券有效期标识")]
        public string GiftValidPeriodFlag { get; set; }

        [Desc("礼券开始有效期")]
        public DateTime GiftBeginDate { get; set; }

        [Desc("礼券结束有效期")]
        public DateTime GiftEndDate { get; set; }

        [Desc("礼券有效期开始天数")]
        public int GiftBeginValidDays { get; set; }

        /// <summary>
        /// The validity day count is a double while the start offset is an int.
        /// </summary>
        [Desc("礼券有效期天数")]
        public double GiftValidDays { get; set; }

        public const string JoinString = @" left join GiftTicketCls b on b.Id = a.GiftTicketClsId 
    ";

    }
}
