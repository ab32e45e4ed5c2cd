/*
 * Data contract for a gift handout to a member. It holds a list of gift ids, the sheet, member,
 * gift ticket class and recharge ids, and the gift window and send dates as strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class PromotionGiftEntity
    {
        /// <summary>
        /// Null unless assigned. No empty list is created for it.
        /// </summary>
        [DataMember]
        public List<string> GiftIdList { get; set; }
        [DataMember]
        public string SheetId { get; set; }
        [DataMember]
        public string GiftBeginDate { get; set; }
        [DataMember]
        public string GiftEndDate { get; set; }
        [DataMember]
        public string SendDate { get; set; }
        [DataMember]
        public string VipId { get; set; }
        [DataMember]
        public string GiftTicketClsId { get; set; }
        [DataMember]
        public string VipRechargeId { get; set; }
    }
}
