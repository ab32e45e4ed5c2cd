/*
 * Tags ApproveReceivingCostAdjust with procedure name Pm_Pr_Approve_ReceivingCostAdjust and holds
 * a single SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Approve_ReceivingCostAdjust")]
    public class ApproveReceivingCostAdjust : StoredProc
    {
        public string SheetId;
        public ApproveReceivingCostAdjust()
        { }
    }
}
