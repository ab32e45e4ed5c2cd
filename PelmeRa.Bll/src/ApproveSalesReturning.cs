/*
 * Tags ApproveSalesReturning with procedure name Sm_Pr_Approve_SalesReturning and holds a single
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Sm_Pr_Approve_SalesReturning")]
    public class ApproveSalesReturning : StoredProc
    {
        public string SheetId;
        public ApproveSalesReturning()
        { }
    }
}
