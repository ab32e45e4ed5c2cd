using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构单据多级审核设置
    /// </summary>
    [Desc("机构单据多级审核设置表"), Table("MultiStageApproveFlow"),JoinTables(@" left join Operator b on b.Id=a.ApproveOper ")]    
    public class MultiStageApproveFlow : Entity
    {
        /// <summary>
        /// One approval action taken on a sheet at a stage. A missing operator leaves
        /// ApproveOperName null because of the left join.
        /// </summary>
        [PK()]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编码")]
        public string SheetId { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人姓名
        /// </summary>
        [Desc("审核人"),Derive("b.Name")]
        public string ApproveOperName { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 阶段序号
        /// </summary>
        [Desc("阶段序号")]  
        public string StageId { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 审批操作
        /// </summary>
        [Desc("审批操作")]
        public string ApproveFunc { get; set; }
        /// <summary>
        /// 审批备注
        /// </summary>
        [Desc("审批备注")]
        public string ApproveMemo { get; set; }
    }
}
