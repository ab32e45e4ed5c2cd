/*
 * Holds a delivery note header with three operator-and-date pairs, order, receival and sheet
 * amounts, a status, and its lines in DeliveryNoteList. Unlike most sheet types in this namespace,
 * it carries no DataContract attribute.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// Because the class has no DataContract attribute, DataContractSerializer handles it as a
    /// plain type and takes its public read-write properties.
    /// </summary>
    public class DeliveryNoteEntity
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string VoucherId { get; set; }

        [DataMember]
        public string BranchId { get; set; }

        [DataMember]
        public string DCBranchId { get; set; }

        [DataMember]
        public string OperId { get; set; }

        /// <summary>
        /// OperDate, OperDate1 and OperDate2 are all strings, so no date format is enforced here.
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }

        [DataMember]
        public double OrderAmt { get; set; }

        [DataMember]
        public double ReceivalAmt { get; set; }

        [DataMember]
        public string DeliveryOper { get; set; }

        [DataMember]
        public string OperId1 { get; set; }

        [DataMember]
        public string OperDate1 { get; set; }

        [DataMember]
        public string Payee { get; set; }

        [DataMember]
        public double SheetAmt { get; set; }

        [DataMember]
        public string RetailPayFlowId { get; set; }

        [DataMember]
        public string OperId2 { get; set; }

        [DataMember]
        public string OperDate2 { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string Memo { get; set; }

        [DataMember]
        public string ExpressSheetId { get; set; }

        /// <summary>
        /// DeliveryNoteList is null until assigned, and its items are DeliveryNoteEntityEntity
        /// lines.
        /// </summary>
        [DataMember]
        public List<DeliveryNoteEntityEntity> DeliveryNoteList { get; set; }

        [DataMember]
        public string DeliveryMode { get; set; }
    }
}
