/*
 * Tags ApproveReceivingNote with procedure name Pm_Pr_Approve_ReceivingNote and holds a single
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Approve_ReceivingNote")]
    public class ApproveReceivingNote : StoredProc
    {
        public string SheetId;
        public ApproveReceivingNote()
        { }
    }
}
