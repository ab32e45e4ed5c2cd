using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 打印模板
    /// </summary>
    [DescAttribute("打印模板文件"), TableAttribute("PrintTemplate")]
    public class PrintTemplate : Entity
    {
        /// <summary>
        /// 主键
        /// </summary>
        [PK]
        public int ID { get; set; }

        /// <summary>
        /// 打印模板文件名称
        /// </summary>
        public string TemplateFileName { get; set; }

        /// <summary>
        /// 打印模板名称
        /// </summary>
        public string TemplateTitle { get; set; }

        /// <summary>
        /// 目标文件名称
        /// </summary>
        public string TargetFileName { get; set; }

        /// <summary>
        /// 是否生成条码
        /// </summary>
        public string PrintFlag { get; set; }

        /// <summary>
        /// 打印模板标题
        /// </summary>
        public string PrintTitle { get; set; }

        /// <summary>
        /// 标题大小
        /// </summary>
        public int ThFontSize { get; set; }

        /// <summary>
        /// 内容大小
        /// </summary>
        public int TdFontSize { get; set; }

        /// <summary>
        /// 是否打印总页数
        /// </summary>
        public bool IsPageTotal { get; set; }

        /// <summary>
        /// 模板内容
        /// </summary>
        public string TemplateText { get; set; }

        /// <summary>
        /// 抬头行设置
        /// </summary>
        public string HeaderSetting { get; set; }

        /// <summary>
        /// 页脚行设置
        /// </summary>
        public string FooterSetting { get; set; }

        /// <summary>
        /// 末行设置
        /// </summary>
        public string LastSetting { get; set; }

        /// <summary>
        /// 表格信息设置
        /// </summary>
        public string ColSetting { get; set; }

        /// <summary>
        /// 页码自定义
        /// </summary>
        public string PageId { get; set; }

        /// <summary>
        /// 页脚
        /// </summary>
        public string PrintFooter { get; set; }

        /// <summary>
        /// 自动放大
        /// </summary>
        public string IsScale { get; set; }

        /// <summary>
        /// 行高
        /// </summary>
        public int RowHeight { get; set; }

        /// <summary>
        /// 最少行数
        /// </summary>
        public int MinRowCount { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string DefaultOperators { get; set; }

        /// <summary>
        /// 隐藏表格标线
        /// </summary>
        public bool HideTableLine { get; set; }

        /// <summary>
        /// 页面类
        /// </summary>
        [DescAttribute("页面名称"), CalcAttribute]
        public string PageName { get; set; }
    }
}
