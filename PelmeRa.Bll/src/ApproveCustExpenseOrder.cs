/*
 * Tags ApproveCustExpenseOrder with procedure name Ac_Pr_Approve_CustExpenseOrder and holds a
 * single SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Ac_Pr_Approve_CustExpenseOrder")]
    public class ApproveCustExpenseOrder : StoredProc
    {
        public string SheetId;
        public ApproveCustExpenseOrder()
        { }
    }
}
