using System;
using System.Runtime.Serialization;
using ElleRio.Sheet;

namespace ElleRio.Sheet
{
    #region ssc 1275 转货单

    /// <summary>
    /// A transfer document that moves stock from BranchId, the outbound point, to DestBranchId, the
    /// inbound point. EffectFlag and ValidityDate are both strings: the first marks whether the
    /// system-parameter rule applies, and the second holds a date worked out from the configured
    /// number of valid days. This class does no computation, so the sender must fill ValidityDate.
    /// Dates and flags are strings, and ApproveFlag is "0" for new and "1" for approved.
    /// </summary>
    [DataContract]
    public class TransferRequest
    {
        /// <summary>
        /// 主键ID标识
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 单据类型标识(POS调拨单)
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// 出库营业点 [ss_shop] Id
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }

        /// <summary>
        /// 入库营业点 [ss_shop] Id
        /// </summary>
        [DataMember]
        public string DestBranchId { get; set; }

        /// <summary>
        /// 总金额
        /// <remarks>是否在数据库表中映射: true</remarks>
        /// <remarks>是否是数据库主键: false</remarks>
        /// <remarks>是否自动增长: false</remarks>
        /// <remarks>是否允许为空: true</remarks>
        /// </summary>
        [DataMember]
        public double Amount { get; set; }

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
        /// 审批状态
        /// </summary>
        [DataMember]
        public string StageId { get; set; }

        /// <summary>
        /// 操作员签名
        /// </summary>
        [DataMember]
        public string SalesMan { get; set; }

        /// <summary>
        /// 单据定义 ss_documentsummary
        /// </summary>
        [DataMember]
        public string DocumentSummaryId { get; set; }

        /// <summary>
        /// 系统参数启用标志
        /// </summary>
        [DataMember]
        public string EffectFlag { get; set; }

        /// <summary>
        /// 根据系统参数有效天数计算时效日期
        /// </summary>
        [DataMember]
        public string ValidityDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }

        /// <summary>
        /// 是否POS 单据
        /// </summary>
        [DataMember]
        public string IsPosCreate { get; set; }
    }
    #endregion ssc 1275 转货单
}
