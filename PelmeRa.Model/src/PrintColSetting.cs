using System.Data.Common;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 打印列配置
    /// </summary>
    [DescAttribute("列配置信息"), TableAttribute("PrintColSetting")]
    public class PrintColSetting : Entity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        [Derive("Id")]
        public string Id { get; set; }
        /// <summary>
        /// 打印模板页面名称
        /// </summary>
        [DescAttribute("页面完整类名")]
        public string PageClassName { get; set; }

        /// <summary>
        /// 打印模板名
        /// </summary>
        [DescAttribute("打印模板名")]
        public string TemplateTitle { get; set; }

        /// <summary>
        /// Grid名称
        /// </summary>
        [DescAttribute("GridName名称")]
        public string GridName { get; set; }
        /// <summary>
        /// 显示顺序号
        /// </summary>
        [DescAttribute("显示顺序号")]
        public int DisplayIndex { get; set; }

        /// <summary>
        /// 是否可见
        /// </summary>
        [DescAttribute("是否可见")]
        public bool IsVisible { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        [DescAttribute("标题")]
        public string Title { get; set; }

        /// <summary>
        /// 列宽
        /// </summary>
        [DescAttribute("列宽")]
        public int Width { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        [DescAttribute("列名")]
        public string ColName { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        [DescAttribute("项目名称")]
        public string DefTitle { get; set; }

        /// <summary>
        /// 需要合计
        /// </summary>
        [DescAttribute("需要合计")]
        public bool NeedCalcSum { get; set; }

        /// <summary>
        /// 数据格式
        /// </summary>
        [DescAttribute("数据格式")]
        public string FormatString { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        [DescAttribute("数据类型")]
        public int DataType { get; set; }
 
    }
}
