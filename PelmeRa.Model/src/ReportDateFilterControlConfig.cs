using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 界面日期框过滤条件实体
    /// </summary>
    [Table("ReportDateFilterControlConfig")]
    [Desc("日期框过滤配置")]
    public class ReportDateFilterControlConfig: Entity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        [Desc("Id")]
        public int Id { get; set; }

        /// <summary>
        /// 界面过滤条件Id
        /// </summary>
        [Desc("界面过滤条件Id")]
        public int FilterConditionId { get; set; }

        /// <summary>
        /// 起止标记
        /// </summary>
        [Desc("起止标记")]
        public string InPairFlag { get; set; }

        /// <summary>
        /// 最小日期
        /// </summary>
        [Desc("最小日期")]
        public string MinDate { get; set; }

        /// <summary>
        /// 最大日期
        /// </summary>
        [Desc("最大日期")]
        public string MaxDate { get; set; }
    }
}
