using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 零售预约管理类
    /// </summary>
    [DataContractAttribute]
    public class RetailIndentEntity
    {
        /// <summary>
        /// 预约单号
        /// </summary>
        [DataMemberAttribute]
        public string Id { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMemberAttribute]
        public string Type { get; set; }

        /// <summary>
        /// 凭证编号
        /// </summary>
        [DataMemberAttribute]
        public string VoucherId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [DataMemberAttribute]
        public string BranchId { get; set; }

        /// <summary>
        /// POS机房编码
        /// </summary>
        [DataMemberAttribute]
        public string POSStorageId { get; set; }

        /// <summary>
        /// VIP会员标号
        /// </summary>
        [DataMemberAttribute]
        public string VipId { get; set; }

        /// <summary>
        /// 预约状态
        /// </summary>
        [DataMemberAttribute]
        public string State { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        [DataMemberAttribute]
        public double OrderAmt { get; set; }

        /// <summary>
        /// 已收金额
        /// </summary>
        [DataMemberAttribute]
        public double ReceivalAmt { get; set; }

        /// <summary>
        /// 预约提货日期
        /// </summary>
        [DataMemberAttribute]
        public string PickUpDate { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [DataMemberAttribute]
        public string OperId { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [DataMemberAttribute]
        public string OperDate { get; set; }

        /// <summary>
        /// 制单部门
        /// </summary>
        [DataMemberAttribute]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMemberAttribute]
        public string Memo { get; set; }

        /// <summary>
        /// 零售预约表体
        /// </summary>
        [DataMemberAttribute]
        public List<RetailIndentEntityEntity> RetailIndentList { get; set; }

    }
}
