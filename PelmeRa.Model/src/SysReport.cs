using System;
using System.Data.SqlClient;
using System.Data.Common;

using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 系统报表类
    /// </summary>
    [Table("SysReport")]
    [Desc("报表信息")]
    public class SysReport : Entity
    {
        /// <summary>
        /// 报表编码
        /// </summary>
        [PK()]
        [Desc("报表编码")]
        public string Id { get; set; }

        /// <summary>
        /// 报表名称
        /// </summary>
        [Desc("报表名称")]
        public string Name { get; set; }

        /// <summary>
        /// 报表标题
        /// </summary>
        [Desc("报表标题")]
        public string Title { get; set; }

        /// <summary>
        /// 模块编码
        /// </summary>
        [Desc("模块编码")]
        public string Module { get; set; }

        /// <summary>
        /// 报表类型
        /// </summary>
        [Desc("报表类型")]
        public string Type { get; set; }

        /// <summary>
        /// 图表分析X坐标
        /// </summary>
        [Desc("图表分析X坐标")]
        public string GraphX { get; set; }

        /// <summary>
        /// 图表分析Y坐标
        /// </summary>
        [Desc("图表分析Y坐标")]
        public string GraphY { get; set; }

        /// <summary>
        /// 报表查询条件
        /// </summary>
        [Desc("报表查询条件")]
        public string QueryCondition { get; set; }

        /// <summary>
        /// 报表显示条件
        /// </summary>
        [Desc("报表显示条件")]
        public string DisplayCondition { get; set; }

        /// <summary>
        /// 报表查询天数
        /// </summary>
        [Desc("报表查询天数")]
        public int QueryPeriod { get; set; }

        /// <summary>
        /// 存储过程
        /// </summary>
        [Desc("存储过程")]
        public string StoredProcedure { get; set; }

        /// <summary>
        /// 报表文件
        /// </summary>
        [Desc("报表文件")]
        public string ReportFile { get; set; }

        /// <summary>
        /// 权限编号
        /// </summary>
        [Desc("权限编号")]
        public string FuncNo { get; set; }

        /// <summary>
        /// 是否为自定义报表
        /// </summary>
        [Desc("是否为自定义报表")]
        public string Iscustom { get; set; }
    }
}
