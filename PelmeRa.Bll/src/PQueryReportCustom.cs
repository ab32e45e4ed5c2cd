/*
 * Queries a custom report by report id and operator id, with page number, page size and total size
 * ints that stay 0 unless set.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 自定义报表-查询
    /// </summary>
    [Proc("Rpt_Pr_Query_ReportCustom")]
    public class PQueryReportCustom : StoredProc
    {
        /// <summary>
        /// 报表ID
        /// </summary>
        public string RptId;
        public string OperId;

        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
