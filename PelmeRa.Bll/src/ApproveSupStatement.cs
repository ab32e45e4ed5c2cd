/*
 * Tags ApproveSupStatement with procedure name Ac_Pr_Approve_SupStatement and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Ac_Pr_Approve_SupStatement")]
    public class ApproveSupStatement : StoredProc
    {
        public string SheetId;
        public ApproveSupStatement()
        { }
    }
}
