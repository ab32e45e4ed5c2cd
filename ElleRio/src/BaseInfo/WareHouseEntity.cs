/*
 * Holds a warehouse record: code, name, address, type, head branch id, and the ToGo and CommType
 * values. Every member is a string, so none is typed or range-checked here.
 */
namespace ElleRio.BaseInfo
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class WareHouseEntity
    {
        [DataMember]
        public string WhsCode { get; set; }


        [DataMember]
        public string WhsName { get; set; }


        [DataMember]
        public string Addr { get; set; }


        [DataMember]
        public string Type { get; set; }


        [DataMember]
        public string HeadBranchId { get; set; }


        [DataMember]
        public string ToGo { get; set; }


        [DataMember]
        public string CommType { get; set; }
    }
}
