using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 零售单 from WCF_Pr_Get_JMDRetail, with its lines and payments hung on it by SheetId = Id.
    /// </summary>
    [DataContractAttribute]
    public class JMDRetailEntity
    {
        [DataMemberAttribute]
        public string Id { get; set; }
        [DataMemberAttribute]
        public List<JMDRetailEntryEntity> Details { get; set; }
        [DataMemberAttribute]
        public List<JMDRetailPayEntity> RetailPayDetails { get; set; }
    }

    [DataContractAttribute]
    public class JMDRetailEntryEntity
    {
        [DataMemberAttribute]
        public string SheetId { get; set; }
    }

    [DataContractAttribute]
    public class JMDRetailPayEntity
    {
        [DataMemberAttribute]
        public string SheetId { get; set; }
    }
}
