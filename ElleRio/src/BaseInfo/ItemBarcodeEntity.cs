/*
 * Data contract linking a barcode to an item id, with a FlowId and a Func string; every member is
 * a string.
 */
namespace ElleRio.BaseInfo
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ItemBarcodeEntity
    {
        [DataMember]
        public string FlowId { get; set; }


        [DataMember]
        public string ItemId { get; set; }


        [DataMember]
        public string Barcode { get; set; }


        [DataMember]
        public string Func { get; set; }
    }
}
