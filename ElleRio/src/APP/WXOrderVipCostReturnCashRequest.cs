/*
 * Request envelope whose Request member wraps a model of three string identifiers, SheetId,
 * RTSheetId and O2oOrderno, each serialized as a DataMember under that exact name.
 */
using System.Runtime.Serialization;

namespace ElleRio.APP
{
    [DataContract]
   public class WXOrderVipCostReturnCashRequest
    {
        [DataMember]
        public WXOrderVipCostReturnCashRequestModele Request { get; set; }
    }

    [DataContract]
    public class WXOrderVipCostReturnCashRequestModele
    {
        [DataMember]
        public string SheetId { get; set; }
        [DataMember]
        public string RTSheetId { get; set; }
        [DataMember]
        public string O2oOrderno { get; set; }

    }
}
