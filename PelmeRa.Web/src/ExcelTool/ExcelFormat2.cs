using System.Data;

namespace PelmeRa.Web.ExcelTool
{
    /// <summary>
    /// excel 格式
    /// </summary>
    public class ExcelFormat2
    {
        /// <summary>
        /// 是否追加标题
        /// </summary>
        public bool AppendTitle = true;
        /// <summary>
        /// 是否追加导出信息
        /// </summary>
        public bool AppendExportInfo = true;
        /// <summary>
        /// 是否追加查询条件
        /// </summary>
        public bool AppendQueryCondin = true;
        /// <summary>
        /// 是否追加表头
        /// </summary>
        public bool AppendDataHead = true;
        /// <summary>
        /// 是否追加数据
        /// </summary>
        public bool AppendData = true;
        /// <summary>
        /// 是否显示序号
        /// </summary>
        public bool AppendIndex = false;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title = "";
        /// <summary>
        /// 导出操作人
        /// </summary>
        public string OperName = "";
        /// <summary>
        /// 查询参数拼接字符串
        /// </summary>
        public string QueryParamStr = "";
        /// <summary>
        /// 合计数据
        /// </summary>
        public DataTable TotalData;
    }
}
