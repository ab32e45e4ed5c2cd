/*
 * Tags ApprovePresentEntry with procedure name Pm_Pr_Approve_PresentEntry and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Approve_PresentEntry")]
    public class ApprovePresentEntry : StoredProc
    {
        public string SheetId;
        public ApprovePresentEntry()
        { }
    }
}
