using System;
using System.Runtime.Serialization;
using ElleRio.Sheet;

namespace ElleRio.Sheet
{
    #region ssc 1283 转店申请 现改为分销退货申请
    /// <summary>
    /// 分销退货申请
    /// </summary>
    [DataContract]
    public class DeliveryReturnRequest
    {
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
        /// 单据定义 ss_documentsummary
        /// </summary>
        [DataMember]
        public string DocumentSummaryId { get; set; }

        /// <summary>
        /// 单据类型标识(POS转店申请)
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// 主键ID标识
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 转入其他营业点的总金额
        /// </summary>
        [DataMember]
        public double Amount { get; set; }

        /// <summary>
        /// 凭单号（手工录入）
        /// </summary>
        [DataMember]
        public string VoucherId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }

        /// <summary>
        /// 业务状态 【sd_basestage】 ID
        /// </summary>
        [DataMember]
        public string StageId { get; set; }

        /// <summary>
        /// 审核人 [ss_oper] Id
        /// </summary>
        [DataMember]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [DataMember]
        public string ApproveDate { get; set; }

        /// <summary>
        /// 审核标志  0 新增 1 已审核
        /// </summary>
        [DataMember]
        public string ApproveFlag { get; set; }

        /// <summary>
        /// 根据系统参数有效天数计算时效日期
        /// </summary>
        [DataMember]
        public string ValidityDate { get; set; }

        /// <summary>
        /// 申请营业点 (不同点申请) [ss_shop] Id
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }

        /// <summary>
        /// 系统参数启用标志
        /// </summary>
        [DataMember]
        public string EffectFlag { get; set; }

        /// <summary>
        /// 取消操作人
        /// </summary>
        [DataMember]
        public string CancelOper { get; set; }

        /// <summary>
        /// 取消原因
        /// </summary>
        [DataMember]
        public string CancelReason { get; set; }

        /// <summary>
        /// 取消时间
        /// </summary>
        [DataMember]
        public string CancelDate { get; set; }

        /// <summary>
        /// 转店原因
        /// </summary>
        [DataMember]
        public string ReasonId { get; set; }

        /// <summary>
        /// 出库营业点 [ss_shop] Id
        /// </summary>
        [DataMember]
        public string DCBranchId { get; set; }

        /// <summary>
        /// 是否POS 单据
        /// </summary>
        [DataMember]
        public string IsPosCreate { get; set; }
    }
    #endregion ssc 1283 转店申请
}
