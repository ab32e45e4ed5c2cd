using System;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    #region ssc 1267 验收入库超市
    /// <summary>
    /// A supermarket purchase receiving document, Type "1". Dates are carried as strings and flags
    /// as "0"/"1" strings, so a client must send them in the format the server parses. PrintCount
    /// is a non-nullable int, so a missing value deserializes as 0, which the PrintCount note
    /// treats as not printed.
    /// </summary>
    [DataContract]
    public class ReceivingNote
    {
        /// <summary>
        /// 主键ID标识
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 1 采购入库单(超市)
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// 营业点 [ss_shop] Id
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }

        /// <summary>
        /// 凭单号（手工录入）
        /// </summary>
        [DataMember]
        public string VoucherId { get; set; }
        /// <summary>
        /// 供应商 [ss_customer] Id
        /// </summary>
        [DataMember]
        public string SupplierId { get; set; }

        /// <summary>
        /// 单据应付金额（退货金额）
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        /// <summary>
        /// 采销方式
        /// </summary>
        [DataMember]
        public string SaleWay { get; set; }
        /// <summary>
        /// 税额（增值税）
        /// </summary>
        [DataMember]
        public double TaxAmt { get; set; }
        /// <summary>
        /// 应付款日期
        /// </summary>
        [DataMember]
        public string PayDate { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        [DataMember]
        public string SalesMan { get; set; }
        /// <summary>
        /// 操作人 [ss_oper] Id
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// 发生日期,操作日期
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        /// <summary>
        /// 操作营业点 [ss_shop] Id
        /// </summary>
        [DataMember]
        public string OperBranchId { get; set; }


        /// <summary>
        /// 审核日期
        /// </summary>
        [DataMember]
        public string ApproveDate { get; set; }

        /// <summary>
        /// 审核人 [ss_oper] Id
        /// </summary>
        [DataMember]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 是否审核  0 新增 1 已审核
        /// </summary>
        [DataMember]
        public string ApproveFlag { get; set; }

        /// <summary>
        /// 对账标志 0 未对账 1 已对账
        /// </summary>
        [DataMember]
        public string ReconciliationFlag { get; set; }

        /// <summary>
        /// 业务状态 【sd_basestage】 ID
        /// </summary>
        [DataMember]
        public string StageId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }

        /// <summary>
        /// POS 打印计数（如果为0 或者没值就认为未打印 否在为已打印）
        /// </summary>
        [DataMember]
        public int PrintCount { get; set; }
        /// <summary>
        /// 是否POS 单据
        /// </summary>
        [DataMember]
        public string IsPosCreate { get; set; }
    }
    #endregion ssc 1267 验收入库超市
}
