/*
 * Serializable cash-flow record for a VipId. It holds the amounts AcqtualAmt, PayAmt, BalanceAmt
 * and PresentAmt, usage counters, operator, branch, sheet and item references, a transfer flag and
 * a payment-method code. Each property stores its value without computation, so no amount is
 * derived from another. DutyTime is a DateTime, while OperDate is plain text.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class VipCashFlowEntity
    {
        private string _VipId;
        [DataMember]
        public string VipId
        {
            get { return _VipId; }
            set { _VipId = value; }
        }
        /// <summary>
        /// The serialized key is exactly AcqtualAmt, so renaming the property changes the wire
        /// format.
        /// </summary>
        private double _AcqtualAmt;
        [DataMember]
        public double AcqtualAmt
        {
            get { return _AcqtualAmt; }
            set { _AcqtualAmt = value; }
        }
        private double _PayAmt;
        [DataMember]
        public double PayAmt
        {
            get { return _PayAmt; }
            set { _PayAmt = value; }
        }
        /// <summary>
        /// Not recomputed. With PayAmt 100 and PresentAmt 20, nothing here adds them to a prior
        /// balance, so BalanceAmt holds only what the writer sets.
        /// </summary>
        private double _BalanceAmt;
        [DataMember]
        public double BalanceAmt
        {
            get { return _BalanceAmt; }
            set { _BalanceAmt = value; }
        }
        private double _PresentAmt;
        [DataMember]
        public double PresentAmt
        {
            get { return _PresentAmt; }
            set { _PresentAmt = value; }
        }
        /// <summary>
        /// Type is free text with no defined values in this class.
        /// </summary>
        private string _Type;
        [DataMember]
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }
        private string _OperId;
        [DataMember]
        public string OperId
        {
            get { return _OperId; }
            set { _OperId = value; }
        }
        /// <summary>
        /// A string, unlike DutyTime, so it is neither parsed nor checked, and comparing dates
        /// means parsing first.
        /// </summary>
        private string _OperDate;
        [DataMember]
        public string OperDate
        {
            get { return _OperDate; }
            set { _OperDate = value; }
        }
        private string _BranchId;
        [DataMember]
        public string BranchId
        {
            get { return _BranchId; }
            set { _BranchId = value; }
        }
        private string _BranchName;
        [DataMember]
        public string BranchName
        {
            get { return _BranchName; }
            set { _BranchName = value; }
        }
        private string _Memo;
        [DataMember]
        public string Memo
        {
            get { return _Memo; }
            set { _Memo = value; }
        }
        private string _SheetId;
        [DataMember]
        public string SheetId
        {
            get { return _SheetId; }
            set { _SheetId = value; }
        }
        private string _ItemId;
        [DataMember]
        public string ItemId
        {
            get { return _ItemId; }
            set { _ItemId = value; }
        }
        /// <summary>
        /// UseCounter and RemainCounter are separate ints, and changing one does not touch the
        /// other.
        /// </summary>
        private int _UseCounter;
        [DataMember]
        public int UseCounter
        {
            get { return _UseCounter; }
            set { _UseCounter = value; }
        }
        /// <summary>
        /// A string here, while other sheet records use a double FlowId, so the two cannot be
        /// compared without conversion.
        /// </summary>
        private string _FlowId;
        [DataMember]
        public string FlowId
        {
            get { return _FlowId; }
            set { _FlowId = value; }
        }

        private string _TransFlag;
        [DataMember]
        public string TransFlag
        {
            get { return _TransFlag; }
            set { _TransFlag = value; }
        }
        private string _SalesMan;
        [DataMember]
        public string SalesMan
        {
            get { return _SalesMan; }
            set { _SalesMan = value; }
        }
        /// <summary>
        /// Holds DateTime.MinValue when never set, so a missing duty time shows as that value
        /// rather than null.
        /// </summary>
        private DateTime _DutyTime;
        [DataMember]
        public DateTime DutyTime
        {
            get { return _DutyTime; }
            set { _DutyTime = value; }
        }
        private int _RemainCounter;
        [DataMember]
        public int RemainCounter
        {
            get { return _RemainCounter; }
            set { _RemainCounter = value; }
        }
        /// <summary>
        /// 会员充值付款方式(0为现金1为POS机2为支付宝3为微信)
        /// </summary>
        private string _PayFlag;
        /// <summary>
        /// A string, so the codes in its summary are compared as text, for example "0" and not 0.
        /// </summary>
        [DataMember]
        public string PayFlag
        {
            get { return _PayFlag; }
            set { _PayFlag = value; }
        }
    }
}
