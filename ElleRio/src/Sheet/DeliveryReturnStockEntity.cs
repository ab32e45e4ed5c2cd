using System;
using System.Collections.Generic;
namespace ElleRio.Sheet
{
    #region ssc 1284 分销退货单
    /// <summary>
    /// 分销退货单
    /// </summary>
    public class DeliveryReturnStockEntity
    {
        /// <summary>
        /// 主键ID标识
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Id { get; set; }

        /// <summary>
        /// 1 分销退货单
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Type { get; set; }

        /// <summary>
        /// 客户ID [ss_customer] Id
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string DCBranchId { get; set; }

        /// <summary>
        /// 出库营业点 [ss_shop] Id
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string BranchId { get; set; }

        /// <summary>
        /// 凭单号（手工录入）
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string VoucherId { get; set; }

        /// <summary>
        /// 单据应收金额（退货金额）
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double Amount { get; set; }

        /// <summary>
        /// 操作人 [ss_oper] Id
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string OperId { get; set; }

        /// <summary>
        /// 发生日期,操作日期
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string OperDate { get; set; }

        /// <summary>
        /// 操作营业点 [ss_shop] Id
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 审核人 [ss_oper] Id
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ApproveDate { get; set; }

        /// <summary>
        /// 是否审核  0 新增 1 已审核
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ApproveFlag { get; set; }

        /// <summary>
        /// 备注，表头备注
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// 审批状态
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string StageId { get; set; }

        /// <summary>
        /// 详情
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<DeliveryReturnStockEntityEntity> Details { get; set; }
    }
    #endregion ssc 1284 分销退货单
}
