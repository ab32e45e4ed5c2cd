namespace PelmeRa.Model.Report
{
    /// <summary>
    ///  查询报表参数
    /// </summary>
    public class QueryReportConfigParams
    {
        /// <summary>
        /// 报表名称
        /// </summary>
        public string RptName { get; set; }

        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// 页面大小
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 总大小
        /// </summary>
        public int TotalSize { get; set; }
    }
}
