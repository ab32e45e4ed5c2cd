/*
 * Tags ApproveSalesOrder with procedure name Sm_Pr_Approve_SalesOrder and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Sm_Pr_Approve_SalesOrder")]
    public class ApproveSalesOrder : StoredProc
    {
        public string SheetId;
        public ApproveSalesOrder()
        { }
    }
}
