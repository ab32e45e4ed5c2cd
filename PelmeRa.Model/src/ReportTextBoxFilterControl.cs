using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 界面文本框过滤条件实体
    /// </summary>
    [Table("ReportTextBoxFilterControl")]
    [Desc("文本框过滤配置")]
    public class ReportTextBoxFilterControl: Entity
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
        /// 快速查询数据源
        /// </summary>
        [Desc("快速查询数据源Id")]
        public int QuickSearchDataSourceId { get; set; }

        /// <summary>
        /// 弹出框
        /// </summary>
        [Desc("弹出框Id")]
        public int PopupDialogId { get; set; }
    }
}
