/*
 * Tags ApproveReturning with procedure name Pm_Pr_Approve_Returning and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Approve_Returning")]
    public class ApproveReturning : StoredProc
    {
        public string SheetId;
        public ApproveReturning()
        { }
    }
}
