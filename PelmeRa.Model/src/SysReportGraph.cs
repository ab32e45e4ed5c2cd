using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 报表图表配置
    /// </summary>
    [DescAttribute("视图配置信息"), TableAttribute("SysReportGraph")]
    public class SysReportGraph : Entity
    {
        
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        public int Id { get; set; }

        /// <summary>
        /// 报表Id
        /// </summary>
        [DescAttribute("报表Id")]
        public string SysReportId { get; set; }

        /// <summary>
        /// 视图编号
        /// </summary>
        [DescAttribute("视图Id")]
        public int SysReportViewId { get; set; }

        /// <summary>
        /// 图表名称
        /// </summary>
        public string GraphName { get; set; }

        /// <summary>
        /// 图表配置
        /// </summary>
        public string GraphConfig { get; set; }
 
    }
}
