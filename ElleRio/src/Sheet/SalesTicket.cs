using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// SalesTicket
    /// </summary>
    [DataContract]
    public class SalesTicket
    {
        /// <summary>
        /// 单据Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// MS01 普通零售开单、MS02 销货订单开单、MS03 门店订单开单、MS04 预约开单
        /// </summary>
        [DataMember]
        public string Type { get; set; }
        /// <summary>
        /// PrintCount
        /// </summary>
        [DataMember]
        public int PrintCount { get; set; }
        /// <summary>
        /// BranchId
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// BranchName
        /// </summary>
        [DataMember]
        public string BranchName { get; set; }

        /// <summary>
        /// CustomerId
        /// </summary>
        [DataMember]
        public string CustomerId { get; set; }
        /// <summary>
        /// SalesMan
        /// </summary>
        [DataMember]
        public string SalesMan { get; set; }
        /// <summary>
        /// VoucherId
        /// </summary>
        [DataMember]
        public string VoucherId { get; set; }
        /// <summary>
        /// Amount
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        /// <summary>
        /// DepositAmt
        /// </summary>
        [DataMember]
        public double DepositAmt { get; set; }
        /// <summary>
        /// TaxAmt
        /// </summary>
        [DataMember]
        public double TaxAmt { get; set; }
        /// <summary>
        /// PayDate
        /// </summary>
        [DataMember]
        public string PayDate { get; set; }
        /// <summary>
        /// PayWay
        /// </summary>
        [DataMember]
        public string PayWay { get; set; }
        /// <summary>
        /// OperId
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// OperDate
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        /// <summary>
        /// OperBranchId
        /// </summary>
        [DataMember]
        public string OperBranchId { get; set; }
        /// <summary>
        /// ApproveOper
        /// </summary>
        [DataMember]
        public string ApproveOper { get; set; }
        /// <summary>
        /// ApproveDate
        /// </summary>
        [DataMember]
        public string ApproveDate { get; set; }
        /// <summary>
        /// ApproveFlag
        /// </summary>
        [DataMember]
        public string ApproveFlag { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// StageId
        /// </summary>
        [DataMember]
        public string StageId { get; set; }
        /// <summary>
        /// Address
        /// </summary>
        [DataMember]
        public string Address { get; set; }

        /// <summary>
        /// LogisticsId
        /// </summary>
        [DataMember]
        public string LogisticsId { get; set; }
        /// <summary>
        /// RedState
        /// </summary>
        [DataMember]
        public string RedState { get; set; }
        /// <summary>
        /// 冲红的零售单据ID
        /// </summary>
        [DataMember]
        public string RedSheetId { get; set; }
        /// <summary>
        /// 应收账款
        /// </summary>
        [DataMember]
        public double UnpaidAccount { get; set; }

        /// <summary>
        /// DocumentSummaryId
        /// </summary>
        [DataMember]
        public string DocumentSummaryId { get; set; }
        /// <summary>
        /// CustSettleId
        /// </summary>
        [DataMember]
        public string CustSettleId { get; set; }
        /// <summary>
        /// IsPosCreate
        /// </summary>
        [DataMember]
        public string IsPosCreate { get; set; }

        /// <summary>
        /// SheetQty
        /// </summary>
        [DataMember]
        public double SheetQty { get; set; }
    }
}
