/*
 * Tags ApproveSupAdvPayment with procedure name Ac_Pr_Approve_SupAdvPayment and holds a single
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Ac_Pr_Approve_SupAdvPayment")]
    public class ApproveSupAdvPayment : StoredProc
    {
        public string SheetId;
        public ApproveSupAdvPayment()
        { }
    }
}
