/*
 * Tags ApprovePrecisionMarketing with procedure name Pm_Pr_Approve_PrecisionMarketing and holds a
 * single SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Approve_PrecisionMarketing")]
    public class ApprovePrecisionMarketing : StoredProc
    {
        public string SheetId;
        public ApprovePrecisionMarketing()
        { }
    }
}
