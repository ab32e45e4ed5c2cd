/*
 * Filters a retail statistic report by report id, operator, date range and branch, with paging
 * ints, for the procedure named in the attribute.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Rpt_Pr_POSQuery_RetailStatistic ")]
    public class QueryPOSRetail : StoredProc
    {
        public string RptId;
        public string OperId;
        public string BeginDate;
        public string EndDate;
        public string BranchId;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
