/*
 * Asks Rpt_Pr_Query_ReportConfig for report configuration by report name, with page number, page
 * size and total size ints.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Rpt_Pr_Query_ReportConfig")]
    public class GetRptConfig : StoredProc
    {
        public string RptName;

        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
