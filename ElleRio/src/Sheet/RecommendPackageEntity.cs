using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 套餐管理类
    /// </summary>
    [DataContractAttribute]
    public class RecommendPackageEntity
    {
        #region 单据属性

        /// <summary>
        /// 套餐编号
        /// </summary>
        [DataMemberAttribute]
        public string Id { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMemberAttribute]
        public string Type { get; set; }

        /// <summary>
        /// 套餐名称
        /// </summary>
        [DataMemberAttribute]
        public string Name { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [DataMemberAttribute]
        public string BranchId { get; set; }

        /// <summary>
        /// 婴幼儿类型
        /// </summary>
        [DataMemberAttribute]
        public string BabyAgeType { get; set; }

        /// <summary>
        /// 适合年龄段最小年龄
        /// </summary>
        [DataMemberAttribute]
        public int RangeMin { get; set; }

        /// <summary>
        /// 适合年龄段最大年龄
        /// </summary>
        [DataMemberAttribute]
        public int RangeMax { get; set; }

        /// <summary>
        /// 生效日期
        /// </summary>
        [DataMemberAttribute]
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        [DataMemberAttribute]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 减少金额, 需求变更，将减少金额字段变为减少比例字段，传入值发生变化，但是字段名称未变更
        /// </summary>
        [DataMemberAttribute]
        public double SubAmt { get; set; }

        /// <summary>
        /// 有效标识
        /// </summary>
        [DataMemberAttribute]
        public bool EffectFlag { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [DataMemberAttribute]
        public string OperId { get; set; }

        /// <summary>
        /// 制单日期
        /// </summary>
        [DataMemberAttribute]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 制单部门
        /// </summary>
        [DataMemberAttribute]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [DataMemberAttribute]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        [DataMemberAttribute]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        [DataMemberAttribute]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 审核标识
        /// </summary>
        [DataMemberAttribute]
        public bool ApproveFlag { get; set; }

        /// <summary>
        /// 取消人
        /// </summary>
        [DataMemberAttribute]
        public string CancelOper { get; set; }

        /// <summary>
        /// 取消日期
        /// </summary>
        [DataMemberAttribute]
        public DateTime CancelDate { get; set; }

        /// <summary>
        /// 取消原因
        /// </summary>
        [DataMemberAttribute]
        public string CancelReason { get; set; }

        #endregion

        /// <summary>
        /// 给WS用,获取方案详细描述
        /// </summary>
        [DataMemberAttribute]
        public string Func { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        [DataMemberAttribute]
        public List<RecommendPackageEntryEntity> Details { get; set; }
    }
}
