/*
 * Tags ApprovePurchaseOrder with procedure name Pm_Pr_Approve_PurchaseOrder and holds a single
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Approve_PurchaseOrder")]
    public class ApprovePurchaseOrder : StoredProc
    {
        public string SheetId;
        public ApprovePurchaseOrder()
        { }
    }
}
