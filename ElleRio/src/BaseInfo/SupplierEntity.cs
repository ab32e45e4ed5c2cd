/*
 * Carries one supplier record as a data contract: its identity, contact, banking, settlement and
 * audit fields. Codes, flags and the operator and modify dates are strings, while periods, day
 * counts, credit and rate values are doubles. Numeric members are value types, so any of them
 * missing from serialized data stays 0 rather than null, and zero cannot be told apart from not
 * supplied.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class SupplierEntity
    {
        [DataMember]
        public string SupplierId { get; set; }
        [DataMember]
        public string SellWay { get; set; }
        [DataMember]
        public string SupplierRegionId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string MnemonicCode { get; set; }
        [DataMember]
        public string Addr { get; set; }
        [DataMember]
        public string SalesMan { get; set; }
        /// <summary>
        /// PurchasePeriod and DeliverDays are doubles, so day counts may carry fractions, and
        /// comparing them for equality can fail because of rounding.
        /// </summary>
        [DataMember]
        public double PurchasePeriod { get; set; }
        [DataMember]
        public double DeliverDays { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public string Linkman { get; set; }
        [DataMember]
        public string Tel { get; set; }
        [DataMember]
        public string Fax { get; set; }
        [DataMember]
        public string Zip { get; set; }
        [DataMember]
        public string Mobile { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string SettleFlag { get; set; }
        /// <summary>
        /// SettleDays and SettleDay are separate members whose names differ by one letter. Each is
        /// serialized under its own name, so setting one leaves the other unchanged.
        /// </summary>
        [DataMember]
        public double SettleDays { get; set; }
        [DataMember]
        public double SettleDay { get; set; }
        [DataMember]
        public string SettleBranchId { get; set; }
        /// <summary>
        /// CreditLine is a double, so money sums built from it carry binary rounding; for example,
        /// 0.1 + 0.2 does not exactly equal 0.3.
        /// </summary>
        [DataMember]
        public double CreditLine { get; set; }
        [DataMember]
        public string Bank { get; set; }
        [DataMember]
        public string AccountNo { get; set; }
        [DataMember]
        public string TaxNo { get; set; }
        [DataMember]
        public string BusinessLicenseNo { get; set; }
        [DataMember]
        public string CashBank { get; set; }
        [DataMember]
        public string CashBankHolder { get; set; }
        [DataMember]
        public string CashBankAcctNo { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// OperDate and ModifyDate are strings here, unlike the DateTime dates in SysMacAddrEntity,
        /// so their format depends on whoever fills them and they compare as text.
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string ModifyOper { get; set; }
        [DataMember]
        public string ModifyDate { get; set; }
        [DataMember]
        public string Other1 { get; set; }
        [DataMember]
        public string Other2 { get; set; }
        [DataMember]
        public string Other3 { get; set; }
        /// <summary>
        /// Num1 to Num3 are doubles that default to 0 when not set.
        /// </summary>
        [DataMember]
        public double Num1 { get; set; }
        [DataMember]
        public double Num2 { get; set; }
        [DataMember]
        public double Num3 { get; set; }
        [DataMember]
        public string Addr1 { get; set; }
        [DataMember]
        public string Tel1 { get; set; }
        [DataMember]
        public string DistributionFlag { get; set; }
        /// <summary>
        /// PoolRate is a double with no range enforced in this class.
        /// </summary>
        [DataMember]
        public double PoolRate { get; set; }
        [DataMember]
        public string Func { get; set; }
    }
}
