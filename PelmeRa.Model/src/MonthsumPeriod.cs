using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 月结期间实体
    /// </summary>
    [Desc("月结期间表")]
    [Table("MonthsumPeriod")]
    public class MonthsumPeriod : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"), PK()]
        public double FlowId { set; get; }

        /// <summary>
        /// 月结期间
        /// </summary>
        [Desc("月结期间")]
        public string AccountMonth { set; get; }
        /// <summary>
        /// 开始日期
        /// </summary>
        [Desc("开始日期")]
        public DateTime BeginDate { set; get; }
        /// <summary>
        /// 结束日期
        /// </summary>
        [Desc("结束日期")]
        public DateTime EndDate { set; get; }
        /// <summary>
        /// 状态
        /// </summary>
        [Desc("状态"), CharBool()]
        public bool Status { set; get; }
        
    }
}
