/*
 * Tags ApproveSalesTicket with procedure name Sm_Pr_Approve_SalesTicket and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Sm_Pr_Approve_SalesTicket")]
    public class ApproveSalesTicket : StoredProc
    {
        public string SheetId;
        public ApproveSalesTicket()
        { }
    }
}
