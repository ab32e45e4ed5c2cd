using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 界面列表框过滤条件实体
    /// </summary>
    [Table("ReportListFilterControlConfig")]
    [Desc("列表框过滤配置")]
    public class ReportListFilterControlConfig: Entity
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
        /// 字典数据源Id
        /// </summary>
        [Desc("字典数据源Id")]
        public int DictDataSourceId { get; set; }

        /// <summary>
        /// 允许为空
        /// </summary>
        [Desc("允许为空")]
        public string IsNullable { get; set; }
    }
}
