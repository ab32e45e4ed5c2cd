/*
 * Result wrappers that carry a success flag, message, member id, retail id and two amounts
 * together with indent lines or delivery note lines; the two differ only in their line type.
 * AssistantBranchGrant is a separate keyed entity.
 */
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model.Retail
{
    public class RetailIndentItemInfo
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public string VipId { get; set; }

        public string RetailId { get; set; }

        public double OrderAmt { get; set; }

        public double ReceivalAmt { get; set; }

        public List<RetailIndentEntry> Data { get; set; }
    }

    public class DeliveryNoteItemInfo
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public string VipId { get; set; }

        public string RetailId { get; set; }

        public double OrderAmt { get; set; }

        public double ReceivalAmt { get; set; }

        public List<DeliveryNoteEntry> Data { get; set; }
    }

    /// <summary>
    /// Only AssistantId is the key, so each assistant maps to one BranchId.
    /// </summary>
    public class AssistantBranchGrant : Entity
    {
        [PK]
        [Desc("营业员编码")]
        public string AssistantId { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }
    }
}
