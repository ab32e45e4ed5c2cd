using System;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 字典项数据源实体
    /// </summary>
    [Table("ReportDataSource")]
    [Desc("字典项数据源")]
    [OrderBy("DataSourceName")]
    public class ReportDataSource : Entity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        [Desc("Id")]
        public int Id { get; set; }

        /// <summary>
        /// 数据源名称
        /// </summary>
        [Title]
        [Desc("数据源名称")]
        public string DataSourceName { get; set; }

        /// <summary>
        /// 数据源Url
        /// </summary>
        [Desc("数据源Url")]
        public string BaseUrl { get; set; }

        /// <summary>
        /// 数据源类型
        /// </summary>
        [Desc("数据源类型")]
        public string Type { get; set; }
    }
}
