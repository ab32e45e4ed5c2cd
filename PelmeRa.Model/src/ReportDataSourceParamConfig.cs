using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 数据源查询必要参数配置类
    /// </summary>
    [Table("ReportDataSourceParamConfig")]
    [Desc("数据源查询参数配置")]
    public class ReportDataSourceParamConfig : Entity
    {
        /// <summary>
        /// Id
        /// </summary>
        [PK]
        [Desc("Id")]
        public int Id { get; set; }
        /// <summary>
        /// 参数名称
        /// </summary>
        [Desc("参数名称")]
        public string ParamName { get; set; }
        /// <summary>
        /// 参数值
        /// </summary>
        [Desc("参数值")]
        public string ParamValue { get; set; }
        /// <summary>
        /// 数据源Id
        /// </summary>
        [Desc("数据源Id")]
        public int DataSourceId { get; set; }
        /// <summary>
        /// 控件配置Id
        /// </summary>
        [Desc("控件配置Id")]
        public int FilterControlId { get; set; }
        /// <summary>
        /// 报表Id
        /// </summary>
        [Desc("报表Id")]
        public int RptId { get; set; }

    }
}
