/*
 * Defines one gift-ticket grant in a paid membership package: which ticket class, how many tickets
 * and their validity. The ticket class name is pulled from GiftTicketCls through alias b. Validity
 * is stored two ways side by side, as fixed begin and end dates and as day counts, with
 * GiftValidPeriodFlag beside them.
 */
using System;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.Vip
{
    [Desc("付费会员赠券")]
    [Table("PaidVipSendGift")]
    [JoinTables(@" left join GiftTicketCls b on b.Id = a.GiftTicketClsId 
                   left join Dict:GiftTicketType c on c.Id = b.GiftTicketType 
    ")]
    public class PaidVipSendGift : Entity
    {
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        [Desc("套餐编码")]
        public string VipClsId { get; set; }
        [Desc("赠券类型")]
        public string SendType { get; set; }
        [Desc("礼券类别编码")]
        public string GiftTicketClsId { get; set; }
        [Desc("礼券类别名称")]
        [Derive("b.Name")]
        public string GiftTicketClsName { get; set; }
        [Desc("张数")]
        public int GiftNumber { get; set; }
        [Desc("礼券有效期标识")]
        public string GiftValidPeriodFlag { get; set; }
        [Desc("礼券开始有效期")]
        public DateTime GiftBeginDate { get; set; }
        [Desc("礼券结束有效期")]
        public DateTime GiftEndDate { get; set; }
        /// <summary>
        /// Whole days for the start offset, while GiftValidDays is a double.
        /// </summary>
        [Desc("礼券有效期开始天数")]
        public int GiftBeginValidDays { get; set; }
        [Desc("礼券有效期天数")]
        public double GiftValidDays { get; set; }
    }
}
