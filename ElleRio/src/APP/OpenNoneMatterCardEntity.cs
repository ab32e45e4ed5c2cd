/*
 * Data contracts for a nested result: OpenNoneMatterCardEntityResult wraps one OpenResult, which
 * carries a status string, a message and a ResultTable whose row list holds ResultRow records of
 * card data. Only members marked DataMember are serialized. None sets a Name, so each goes over
 * the wire under its property name, and the lower-case status, msg, table and row must keep their
 * exact spelling to match the payload.
 */
namespace ElleRio.APP
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class OpenNoneMatterCardEntityResult
    {
        [DataMember]
        public OpenResult Result { get; set; }
    }

    [DataContract]
    public class OpenResult
    {
        [DataMember]
        public string status { get; set; }


        [DataMember]
        public string msg { get; set; }


        /// <summary>
        /// If the payload has no table, or the table has no row, DataContractSerializer leaves that
        /// member null, so callers must check before walking the rows.
        /// </summary>
        [DataMember]
        public ResultTable table { get; set; }
    }

    [DataContract]
    public class ResultTable
    {
        [DataMember]
        public List<ResultRow> row { get; set; }
    }

    /// <summary>
    /// Nearly every member here is a string, including dates, counts and amounts, so values must be
    /// parsed where they are used. The four Vip amount and integral members near the end are the
    /// only doubles.
    /// </summary>
    [DataContract]
    public class ResultRow
    {
        [DataMember]
        public string Id { get; set; }


        [DataMember]
        public string VipClsId { get; set; }


        [DataMember]
        public string CardFlag { get; set; }


        [DataMember]
        public string Status { get; set; }


        [DataMember]
        public string BeginDate { get; set; }


        [DataMember]
        public string EndDate { get; set; }


        [DataMember]
        public string MakeDate { get; set; }


        [DataMember]
        public string SendDate { get; set; }


        [DataMember]
        public string BranchId { get; set; }


        [DataMember]
        public string Sex { get; set; }


        [DataMember]
        public string Mobile { get; set; }


        [DataMember]
        public string Dues { get; set; }


        [DataMember]
        public string TotalConsTimes { get; set; }


        [DataMember]
        public string TotalConsAmt { get; set; }


        [DataMember]
        public string TotalIntegral { get; set; }


        [DataMember]
        public string Integral { get; set; }


        [DataMember]
        public string RechargingAmt { get; set; }


        [DataMember]
        public string Balance { get; set; }


        [DataMember]
        public string Deposit { get; set; }


        [DataMember]
        public string Num1 { get; set; }


        [DataMember]
        public string Num2 { get; set; }


        [DataMember]
        public string Num3 { get; set; }


        [DataMember]
        public string AcceptMessageFlag { get; set; }


        [DataMember]
        public string LoginAccount { get; set; }


        [DataMember]
        public string VipOnlinePayFlag { get; set; }


        [DataMember]
        public string VipCreditBranchGrantFlag { get; set; }


        [DataMember]
        public string SalesMan { get; set; }


        [DataMember]
        public string OperId { get; set; }


        [DataMember]
        public string PaidFlag { get; set; }


        /// <summary>
        /// These four doubles default to 0 when missing from the payload, which cannot be told
        /// apart from a real zero.
        /// </summary>
        [DataMember]
        public double VipReturnAmt { get; set; }


        [DataMember]
        public double VipFinalAmt { get; set; }


        [DataMember]
        public double VipReturnIntegral { get; set; }


        [DataMember]
        public double VipFinalIntegral { get; set; }


        [DataMember]
        public string VipGiftTicketIds { get; set; }
    }
}
