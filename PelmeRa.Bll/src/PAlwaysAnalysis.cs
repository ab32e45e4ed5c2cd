using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 常用分析报表
    /// </summary>
    [Proc("Rpt_Pr_Query_AlwaysAnalysis")]
    public class PAlwaysAnalysis : StoredProc
    {
        /// <summary>
        /// 报表编码
        /// </summary>
        public string RptId;
        /// <summary>
        /// 分组方式
        /// </summary>
        public string GroupByModel;
        /// <summary>
        /// 日期
        /// </summary>
        public string DateDay;
        /// <summary>
        /// 月份
        /// </summary>
        public string DateMonth;

        /// <summary>
        /// Day and month are separate strings, each formatted by the caller. The paging ints
        /// default to 0 when unset.
        /// </summary>
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
