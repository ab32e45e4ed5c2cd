using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构多倍积分实体
    /// </summary>
    public class BranchIntegral : Entity
    {
        /// <summary>
        /// 机构多倍积分编码
        /// </summary>
        [Desc("机构多倍积分编码"), PK()]
        public int Id { set; get; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { set; get; }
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
        /// 创建日期
        /// </summary>
        [Desc("创建日期")]
        public DateTime CreatTime { set; get; }
        /// <summary>
        /// 促销日
        /// </summary>
        [Desc("促销日")]
        public string DayStr { set; get; }
        /// <summary>
        /// 积分倍数
        /// </summary>
        [Desc("积分倍数")]
        public string IntegralMulti { set; get; }
    }
}
