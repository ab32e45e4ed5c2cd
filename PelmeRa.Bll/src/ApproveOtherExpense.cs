/*
 * Tags ApproveOtherExpense with procedure name Ac_Pr_Approve_OtherExpense and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Ac_Pr_Approve_OtherExpense")]
    public class ApproveOtherExpense : StoredProc
    {
        public string SheetId;
        public ApproveOtherExpense()
        { }
    }
}
