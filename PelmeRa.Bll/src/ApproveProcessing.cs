/*
 * Tags ApproveProcessing with procedure name St_Pr_Approve_Processing and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_Approve_Processing")]
    public class ApproveProcessing : StoredProc
    {
        public string SheetId;
        public ApproveProcessing()
        { }
    }
}
