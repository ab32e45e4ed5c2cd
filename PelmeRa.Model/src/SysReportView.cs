using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 报表视图配置
    /// </summary>
    [Serializable]
    [DescAttribute("视图配置信息"), TableAttribute("SysReportView")]
    public class SysReportView : Entity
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
        /// 拥有者
        /// </summary>
        [DescAttribute("拥有者")]
        public string SysOperId { get; set; }

        /// <summary>
        /// 视图名称
        /// </summary>
        public string ViewName { get; set; }

        /// <summary>
        /// 视图配置
        /// </summary>
        public string ViewConfig { get; set; }

    }
}
