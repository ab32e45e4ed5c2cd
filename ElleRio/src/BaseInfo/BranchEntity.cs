/*
 * Serializable branch record in which every value is a public property over a private field, with
 * no validation. The data-contract serializers read and write it member by member under the exact
 * property names. The many ...Flag members are strings rather than bools, so null, empty and any
 * code value are all possible. Numeric settings are doubles that stay 0 when absent from input.
 * ParentId, DeliveryBranchId and LeagueId are bare strings with no link to other objects, so
 * resolving them is up to the caller.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class BranchEntity
    {
        /// <summary>
        /// This is the key string for the record, but it has no null or format check, so an
        /// instance can exist with BranchId null.
        /// </summary>
        private string _BranchId;
        [DataMember]
        public string BranchId
        {
            get { return _BranchId; }
            set { _BranchId = value; }
        }
        private string _Name;
        [DataMember]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// Stored as an unchecked string with no reference to any other BranchEntity instance. A
        /// lookup or hierarchy walk built on it must handle null, unknown values and a value equal
        /// to this record's own BranchId by itself.
        /// </summary>
        private string _ParentId;
        [DataMember]
        public string ParentId
        {
            get { return _ParentId; }
            set { _ParentId = value; }
        }
        private string _Property;
        [DataMember]
        public string Property
        {
            get { return _Property; }
            set { _Property = value; }
        }
        /// <summary>
        /// This is the first of many string flags in this record. Because they are text and not
        /// bool, a reader that tests for one code and a reader that tests for "not another code"
        /// can disagree on null or unexpected values.
        /// </summary>
        private string _SavingCardFlag;
        [DataMember]
        public string SavingCardFlag
        {
            get { return _SavingCardFlag; }
            set { _SavingCardFlag = value; }
        }
        private string _POSFlag;
        [DataMember]
        public string POSFlag
        {
            get { return _POSFlag; }
            set { _POSFlag = value; }
        }
        private string _DefaultPOSStorage;
        [DataMember]
        public string DefaultPOSStorage
        {
            get { return _DefaultPOSStorage; }
            set { _DefaultPOSStorage = value; }
        }
        private string _UseFlag;
        [DataMember]
        public string UseFlag
        {
            get { return _UseFlag; }
            set { _UseFlag = value; }
        }
        private string _ReceiptPrintFlag;
        [DataMember]
        public string ReceiptPrintFlag
        {
            get { return _ReceiptPrintFlag; }
            set { _ReceiptPrintFlag = value; }
        }
        private string _SystemId;
        [DataMember]
        public string SystemId
        {
            get { return _SystemId; }
            set { _SystemId = value; }
        }
        private string _ManageScope;
        [DataMember]
        public string ManageScope
        {
            get { return _ManageScope; }
            set { _ManageScope = value; }
        }
        /// <summary>
        /// Another unchecked id string, independent of BranchId. Nothing keeps the two distinct or
        /// consistent, so a record may name itself or nothing here.
        /// </summary>
        private string _DeliveryBranchId;
        [DataMember]
        public string DeliveryBranchId
        {
            get { return _DeliveryBranchId; }
            set { _DeliveryBranchId = value; }
        }
        private string _Func;
        [DataMember]
        public string Func
        {
            get { return _Func; }
            set { _Func = value; }
        }
        /// <summary>
        /// Other2 and Other1 are declared far apart but are independent strings. Without an Order
        /// setting the serializer orders members alphabetically by name, so declaration position
        /// does not shape the wire format.
        /// </summary>
        private string _Other2;
        [DataMember]
        public string Other2
        {
            get { return _Other2; }
            set { _Other2 = value; }
        }
        /// <summary>
        /// A double that is 0.0 on construction and stays 0.0 when the member is missing from
        /// serialized input, so a zero limit cannot be told apart from an unset one.
        /// </summary>
        private double _LeagueCreditLine;
        [DataMember]
        public double LeagueCreditLine
        {
            get { return _LeagueCreditLine; }
            set { _LeagueCreditLine = value; }
        }
        private string _Addr;
        [DataMember]
        public string Addr
        {
            get { return _Addr; }
            set { _Addr = value; }
        }
        private string _Tel;
        [DataMember]
        public string Tel
        {
            get { return _Tel; }
            set { _Tel = value; }
        }
        private string _DutyTimeFlag;
        [DataMember]
        public string DutyTimeFlag
        {
            get { return _DutyTimeFlag; }
            set { _DutyTimeFlag = value; }
        }
        /// <summary>
        /// Kept as text rather than DateTime, so nothing parses or checks its format here. Code
        /// that compares duty times must parse it itself and handle values that do not parse.
        /// </summary>
        private string _BranchDutyTime;
        [DataMember]
        public string BranchDutyTime
        {
            get { return _BranchDutyTime; }
            set { _BranchDutyTime = value; }
        }
        private string _UnionPayFlag;
        [DataMember]
        public string UnionPayFlag
        {
            get { return _UnionPayFlag; }
            set { _UnionPayFlag = value; }
        }
        /// <summary>
        /// Stored as plain text; no URI parsing or validation happens here, so an empty or
        /// malformed value round-trips unchanged.
        /// </summary>
        private string _EInvoiceUrl;
        [DataMember]
        public string EInvoiceUrl
        {
            get { return _EInvoiceUrl; }
            set { _EInvoiceUrl = value; }
        }
        private string _RoundFlag;
        [DataMember]
        public string RoundFlag
        {
            get { return _RoundFlag; }
            set { _RoundFlag = value; }
        }
        private string _SalesManFlag;
        [DataMember]
        public string SalesManFlag
        {
            get { return _SalesManFlag; }
            set { _SalesManFlag = value; }
        }
        private string _DeliveryPriceFlag;
        [DataMember]
        public string DeliveryPriceFlag
        {
            get { return _DeliveryPriceFlag; }
            set { _DeliveryPriceFlag = value; }
        }
        /// <summary>
        /// A double with no range check, and nothing here fixes its scale. For example, 0.05 and 5
        /// are both stored unchanged, so the code that sets it and the code that applies it must
        /// agree.
        /// </summary>
        private double _DeliveryRisingRate;
        [DataMember]
        public double DeliveryRisingRate
        {
            get { return _DeliveryRisingRate; }
            set { _DeliveryRisingRate = value; }
        }
        private string _DeliveryFlag;
        [DataMember]
        public string DeliveryFlag
        {
            get { return _DeliveryFlag; }
            set { _DeliveryFlag = value; }
        }
        /// <summary>
        /// ReplenishCycle and DeliveryDays are doubles rather than integers. Fractional values such
        /// as 1.5 survive round trips, and code that needs whole numbers must round them itself.
        /// </summary>
        private double _ReplenishCycle;
        [DataMember]
        public double ReplenishCycle
        {
            get { return _ReplenishCycle; }
            set { _ReplenishCycle = value; }
        }
        private double _DeliveryDays;
        [DataMember]
        public double DeliveryDays
        {
            get { return _DeliveryDays; }
            set { _DeliveryDays = value; }
        }
        private string _LeagueId;
        [DataMember]
        public string LeagueId
        {
            get { return _LeagueId; }
            set { _LeagueId = value; }
        }
        private string _BranchClsId;
        [DataMember]
        public string BranchClsId
        {
            get { return _BranchClsId; }
            set { _BranchClsId = value; }
        }
        private string _BranchRegion;
        [DataMember]
        public string BranchRegion
        {
            get { return _BranchRegion; }
            set { _BranchRegion = value; }
        }
        private string _MnemonicCode;
        [DataMember]
        public string MnemonicCode
        {
            get { return _MnemonicCode; }
            set { _MnemonicCode = value; }
        }
        private string _Linkman;
        [DataMember]
        public string Linkman
        {
            get { return _Linkman; }
            set { _Linkman = value; }
        }
        private string _Fax;
        [DataMember]
        public string Fax
        {
            get { return _Fax; }
            set { _Fax = value; }
        }
        private string _Zip;
        [DataMember]
        public string Zip
        {
            get { return _Zip; }
            set { _Zip = value; }
        }
        private string _Email;
        [DataMember]
        public string Email
        {
            get { return _Email; }
            set { _Email = value; }
        }
        /// <summary>
        /// OperatingArea and People further down are doubles with no lower bound, so negative or
        /// fractional values, for example 2.5 for People, are accepted as given.
        /// </summary>
        private double _OperatingArea;
        [DataMember]
        public double OperatingArea
        {
            get { return _OperatingArea; }
            set { _OperatingArea = value; }
        }
        private string _DisplayFlag;
        [DataMember]
        public string DisplayFlag
        {
            get { return _DisplayFlag; }
            set { _DisplayFlag = value; }
        }
        private string _InOutStockFlag;
        [DataMember]
        public string InOutStockFlag
        {
            get { return _InOutStockFlag; }
            set { _InOutStockFlag = value; }
        }
        private string _Relation;
        [DataMember]
        public string Relation
        {
            get { return _Relation; }
            set { _Relation = value; }
        }
        private string _PaymentBank;
        [DataMember]
        public string PaymentBank
        {
            get { return _PaymentBank; }
            set { _PaymentBank = value; }
        }
        /// <summary>
        /// Held as a string, so leading zeros survive. No length or format check is applied.
        /// </summary>
        private string _PaymentAccountNo;
        [DataMember]
        public string PaymentAccountNo
        {
            get { return _PaymentAccountNo; }
            set { _PaymentAccountNo = value; }
        }
        private string _Other1;
        [DataMember]
        public string Other1
        {
            get { return _Other1; }
            set { _Other1 = value; }
        }
        private string _PosPrintTemplate;
        [DataMember]
        public string PosPrintTemplate
        {
            get { return _PosPrintTemplate; }
            set { _PosPrintTemplate = value; }
        }
        private string _PriceType;
        [DataMember]
        public string PriceType
        {
            get { return _PriceType; }
            set { _PriceType = value; }
        }
        /// <summary>
        /// Plain text with no normalization of case or separators. Two values that differ only in
        /// formatting compare as unequal unless the caller normalizes them first.
        /// </summary>
        private string _MacAdr;
        [DataMember]
        public string MacAdr
        {
            get { return _MacAdr; }
            set { _MacAdr = value; }
        }
        private string _AuthBelongOperId;
        [DataMember]
        public string AuthBelongOperId
        {
            get { return _AuthBelongOperId; }
            set { _AuthBelongOperId = value; }
        }
        private string _AuthMemo;
        [DataMember]
        public string AuthMemo
        {
            get { return _AuthMemo; }
            set { _AuthMemo = value; }
        }
        private double _People;
        [DataMember]
        public double People
        {
            get { return _People; }
            set { _People = value; }
        }
        /// <summary>
        /// A string despite the Is prefix, so any test is a string comparison. The serialized key
        /// is exactly IsAutoRecieved, so renaming the property changes the wire format.
        /// </summary>
        private string _IsAutoRecieved;
        [DataMember]
        public string IsAutoRecieved
        {
            get { return _IsAutoRecieved; }
            set { _IsAutoRecieved = value; }
        }
        /// <summary>
        /// RequestBeginTime and RequestEndTime are both strings. Nothing checks that either parses
        /// as a time or that the begin value comes before the end value.
        /// </summary>
        private string _RequestBeginTime;
        [DataMember]
        public string RequestBeginTime
        {
            get { return _RequestBeginTime; }
            set { _RequestBeginTime = value; }
        }
        private string _RequestEndTime;
        [DataMember]
        public string RequestEndTime
        {
            get { return _RequestEndTime; }
            set { _RequestEndTime = value; }
        }
    }
}
