using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// A row of the recharge-scheme gift totals; ShopSheetServ names its table after this class.
    /// Members are the columns that query selects.
    /// </summary>
    [DataContract]
    public class SelectRechargeSchemeEntity
    {
        [DataMember]
        public string SchemeId { get; set; }
        [DataMember]
        public string PlanId { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string ItemId { get; set; }
        [DataMember]
        public double TotalQty { get; set; }
    }
}
