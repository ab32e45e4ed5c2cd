using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 联机调货单. Lines are hung on it by SheetId = Id, payments by their Id.
    /// </summary>
    [DataContract]
    public class OnLineRetailIndent
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public List<OnLineRetailIndentEntry> OnLRetailIndentList { get; set; }
        [DataMember]
        public List<OnLinePay> OnLinePayList { get; set; }
    }

    [DataContract]
    public class OnLineRetailIndentEntry
    {
        [DataMember]
        public string SheetId { get; set; }
    }
}
