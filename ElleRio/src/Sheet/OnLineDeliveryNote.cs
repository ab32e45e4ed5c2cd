using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 联机配货单（联机配送）. Lines are hung on it by SheetId = Id, payments by their Id.
    /// </summary>
    [DataContract]
    public class OnLineDeliveryNote
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public List<OnLineDeliveryNoteEntry> OnLDeliveryNoteList { get; set; }
        [DataMember]
        public List<OnLinePay> OnLinePayList { get; set; }
    }

    [DataContract]
    public class OnLineDeliveryNoteEntry
    {
        [DataMember]
        public string SheetId { get; set; }
    }

    /// <summary>
    /// 联机单据付款, keyed by the sheet's Id.
    /// </summary>
    [DataContract]
    public class OnLinePay
    {
        [DataMember]
        public string Id { get; set; }
    }
}
