/*
 * Data contracts for a points promotion. The header carries id, name, flags and end date as
 * strings, amounts, quantities and thresholds as doubles, an IsConvertible switch, and two child
 * lists, BuyItems and GiftItems. Each child row has a SheetId, item id, barcode and name, and
 * GiftItem adds a class id and a quantity. PresentChooseNum and GiftItem.Qty are strings while the
 * header's Qty is a double, so counts move between them only by parsing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio
{
   [DataContract]
   public class VipPointPromotionEntity
    {
       [DataMember]
        public string  Id { get; set; }
       [DataMember]
        public string  Name { get; set; }
       [DataMember]
        public string  PresentFlag { get; set; }
       [DataMember]
        public string  EndDate { get; set; }
       [DataMember]
       public double SubAmt { get; set; }
       [DataMember]
       public double Qty { get; set; }
       [DataMember]
        public double  ThresholdAmt { get; set; }
       [DataMember]
       public double ThresholdQty { get; set; }
       [DataMember]
       public bool IsConvertible { get; set; }
       /// <summary>
       /// Both child lists are null unless assigned. Check them before iterating.
       /// </summary>
       [DataMember]
       public List<BuyItem> BuyItems { get; set; }
       [DataMember]
       public List<GiftItem> GiftItems { get; set; }
       [DataMember]
       public string PresentChooseNum { get; set; }
       [DataMember]
       public string GiftItemFlag { get; set; }
    }

   [DataContract]
   public class BuyItem
   {
       [DataMember]
       public string SheetId { get; set; }
       [DataMember]
       public string ItemId { get; set; }
       [DataMember]
       public string Barcode { get; set; }
       [DataMember]
       public string  ItemName { get; set; }
   }
   [DataContract]
   public class GiftItem
   {
       [DataMember]
       public string SheetId { get; set; }
       [DataMember]
       public string ItemId { get; set; }
       [DataMember]
       public string ItemClsId { get; set; }
       [DataMember]
       public string Barcode { get; set; }
       [DataMember]
       public string ItemName { get; set; }
       [DataMember]
       public string Qty { get; set; }
   }
}
