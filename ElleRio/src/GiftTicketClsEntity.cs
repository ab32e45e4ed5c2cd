/*
 * Data contract describing one gift ticket class: its id and name, types, face value, a present
 * item with barcode, an end date, a memo and a Func field. Every member is a string, including
 * ParValue, GiftEndDate and IsDiscountWithOther, so any numeric, date or flag meaning is applied
 * by callers.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class GiftTicketClsEntity
    {
         [DataMember]
        public string Id { get; set; }
         [DataMember]
         public string Name { get; set; }
         [DataMember]
        public string GiftTicketType { get; set; }
         [DataMember]
        public string ParValue { get; set; }
         [DataMember]
        public string PresentItem { get; set; }
         [DataMember]
        public string PresentBarcode { get; set; }
         [DataMember]
         public string GiftEndDate { get; set; }
         [DataMember]
        public string Memo { get; set; }
         [DataMember]
        public string Func { get; set; }
         [DataMember]
         public string TicketType { get; set; }
         [DataMember]
         public string TicketId { get; set; }
         [DataMember]
         public string IsDiscountWithOther { get; set; }
    }
}
