/*
 * Holds a single report id string for Sys_Pr_ReportCustom_Init and has no methods.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Sys_Pr_ReportCustom_Init")]
    public class PReportCustomInit : StoredProc
    {
        public string ReportId;
    }
}
