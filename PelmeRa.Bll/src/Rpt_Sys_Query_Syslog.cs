/*
 * Filters a system log report for the procedure named in its attribute by operator, operator
 * branch and grant flag, date range, branch, type, function name, IP address, description and
 * report type.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Rpt_Sys_Query_Syslog ")]
    public class Rpt_Sys_Query_Syslog : StoredProc
    {
        public string RptId;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string BeginDate;
        public string EndDate;
        public string BranchId;
        public string Type;
        public string FuncName;
        public string IPaddress;
        public string Desc;
        public string ReportType;

        /// <summary>
        /// The paging fields are ints and default to 0.
        /// </summary>
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
