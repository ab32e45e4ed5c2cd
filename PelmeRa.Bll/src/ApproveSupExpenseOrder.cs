/*
 * Tags ApproveSupExpenseOrder with procedure name Ac_Pr_Approve_SupExpenseOrder and holds a single
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Ac_Pr_Approve_SupExpenseOrder")]
    public class ApproveSupExpenseOrder : StoredProc
    {
        public string SheetId;
        public ApproveSupExpenseOrder()
        { }
    }
}
