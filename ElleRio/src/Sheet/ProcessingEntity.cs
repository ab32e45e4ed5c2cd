using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace ElleRio.Sheet
{
    /// <summary>
    /// 超市单据加工
    /// </summary>
    #region ssc 1266 超市单据加工
    [DataContract]
    public class ProcessingEntity
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// 零售加工单 IN5221  加工入库  OUT5222 加工出库
        /// </summary>
        [DataMember]
        public string Type { get; set; }
        /// <summary>
        /// 营业点  [ss_shop] Id
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// 加工单据非表内字段
        /// </summary>
        [DataMember]
        public string BOMId { get; set; }
        /// <summary>
        /// 操作人 [ss_oper] Id
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        [DataMember]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 审核人  [ss_oper] Id
        /// </summary>
        [DataMember]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [DataMember]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 是否审核 0 新增 1 已审核
        /// </summary>
        [DataMember]
        public string ApproveFlag { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }

        /// <summary>
        /// 详情
        /// </summary>
        [DataMember]
        public List<ProcessingEntryEntity> Details { get; set; }
    }
    #endregion ssc 1266 超市单据加工

    /// <summary>
    /// One material line of a processing document, linked to its header through SheetId. Sequence
    /// is an int here but a string in VipRechargeEntryEntity, so sorting and comparison differ
    /// between the two. Flag is the pick-material mark. Whether the line counts toward inbound or
    /// outbound stock follows the header Type, IN5221 or OUT5222.
    /// </summary>
    [DataContract]
    public class ProcessingEntryEntity
    {
        /// <summary>
        /// 单据标识
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        [DataMember]
        public int Sequence { get; set; }
        /// <summary>
        /// 货品[ss_item] Id
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public double ProcessingQty { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [DataMember]
        public double RetailPrice { get; set; }
        /// <summary>
        /// 领料标记
        /// </summary>
        [DataMember]
        public string Flag { get; set; }
    }
}
