using System;
using LanteTec.Model;
using System.Data.SqlClient;

namespace PelmeRa.Model
{
    /// <summary>
    /// 定时补货
    /// </summary>
    [Desc("定时补货")]
    [Table("TimingReplacement")]
    public class TimingReplacement : Entity
    {
        /// <summary>
        /// 要货机构
        /// </summary>
        [Desc("要货机构")]
        [PK]
        public string BranchId { set; get; }

        /// <summary>
        /// 定时补货标志
        /// </summary>
        [Desc("定时补货标志")]
        [CharBool]
        public bool Flag { set; get; }

        /// <summary>
        /// 定时补货周期
        /// </summary>
        [Desc("定时补货周期")]
        public int Cycle { set; get; }

        /// <summary>
        /// 补货周期模式
        /// </summary>
        [Desc("补货周期模式")]
        public string AutoMode { set; get; }

        /// <summary>
        /// 星期
        /// </summary>
        [Desc("星期")]
        public string WeekDay { set; get; }

        /// <summary>
        /// 补货方式模式
        /// </summary>
        [Desc("补货方式模式")]
        public string Mode { set; get; }

        /// <summary>
        /// 销售时间模式
        /// </summary>
        [Desc("销售时间模式")]
        public string ModeEntry { set; get; }

        /// <summary>
        /// 统计天数
        /// </summary>
        [Desc("统计天数")]
        public int QueryDays { set; get; }



        /// <summary>
        /// 销售开始日期
        /// </summary>
        [Desc("销售开始日期")]
        public DateTime BeginDate { get; set; }
        /// <summary>
        /// 销售结束日期
        /// </summary> 
        [Desc("销售结束日期")]
        public DateTime EndDate { get; set; }
         
    }
}
