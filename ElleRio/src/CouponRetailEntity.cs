/*
 * Data contracts for a coupon retail sheet. The header object holds the branch, member, operator,
 * totals and dates, plus two child lists: one of package lines and one of payment lines. The child
 * rows carry a SheetId field, while the header's own key is Id. Every member in these three
 * classes is a string, amounts and dates included, so any parsing or range check is left to the
 * code that reads them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class CouponRetailEntity
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string SellWay { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string VipId { get; set; }
        [DataMember]
        public string Amount { get; set; }
        [DataMember]
        public string PayAmt { get; set; }
        [DataMember]
        public string BusinessDate { get; set; }
        [DataMember]
        public string OperId { get; set; }
        [DataMember]
        public string OperBranchId { get; set; }
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string SalesMan { get; set; }
        [DataMember]
        public string DutyTime { get; set; }
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// Null until assigned, because there is no initializer that creates an empty list. Check
        /// for null before iterating.
        /// </summary>
        [DataMember]
        public List<CouponRetailEntryEntity> Details { get; set; }
        /// <summary>
        /// Also null until assigned, like Details.
        /// </summary>
        [DataMember]
        public List<CouponRetailPayEntity> PayDetails { get; set; }
    }

    [DataContract]
    public class CouponRetailEntryEntity
    {

        [DataMember]
        public string SheetId { get; set; }
        [DataMember]
        public string PackageId { get; set; }
        [DataMember]
        public string PackageName { get; set; }
        [DataMember]
        public string PackageQty { get; set; }
        [DataMember]
        public string RetailPrice { get; set; }
        [DataMember]
        public string SubAmt { get; set; }
    }
    /// <summary>
    /// ExchangeRate and PayAmt are text here, so arithmetic on a payment line needs the caller to
    /// parse them first.
    /// </summary>
    [DataContract]
    public class CouponRetailPayEntity
    {
        [DataMember]
        public string SheetId { get; set; }
        [DataMember]
        public string SellWay { get; set; }
        [DataMember]
        public string PayWay { get; set; }
        [DataMember]
        public string CardId { get; set; }
        [DataMember]
        public string CoinId { get; set; }
        [DataMember]
        public string ExchangeRate { get; set; }
        [DataMember]
        public string PayAmt { get; set; }
    }
   
}
