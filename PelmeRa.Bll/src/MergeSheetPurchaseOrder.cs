/*
 * Tags the class with procedure name Pm_Pr_Merge_PurchaseOrder, with SheetId, operator and branch
 * ids, and a separate SheetIdOutput string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Merge_PurchaseOrder")]
    public class MergeSheetPurchaseOrder : StoredProc
    {
        public string SheetId;
        public string OperId;
        public string OperBranchId;
        public string SheetIdOutput;   
    }
}
