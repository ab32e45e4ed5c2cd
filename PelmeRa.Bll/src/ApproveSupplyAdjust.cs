/*
 * Tags ApproveSupplyAdjust with procedure name Pm_Pr_Approve_SupplyAdjust and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Approve_SupplyAdjust")]
    public class ApproveSupplyAdjust : StoredProc
    {
        public string SheetId;
        public ApproveSupplyAdjust()
        { }
    }
}
