/*
 * Plain data holder for one promotion gift record: a sheet id, a list of related ticket-kind ids,
 * date strings, and member, ticket-class and recharge ids, with no logic or validation.
 */
using System.Collections.Generic;

namespace JalnoVo
{
    public class PromotionGift
    {
        /// <summary>
        /// A public field with no initializer, so it stays null until assigned.
        /// </summary>
        public List<string> GiftIdList;//活动关联卡券种类列表
        public string SheetId;
        public string GiftBeginDate
        {
            get;
            set;
        }
        public string GiftEndDate
        {
            get;
            set;
        }
        public string SendDate
        {
            get;
            set;
        }
        public string VipId
        {
            get;
            set;
        }
        public string GiftTicketClsId
        {
            get;
            set;
        }
        public string VipRechargeId
        {
            get;
            set;
        }
    }
}
