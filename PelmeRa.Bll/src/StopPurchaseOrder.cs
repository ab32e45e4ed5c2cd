/*
 * Declares the same five strings as StopDirectDeliveryOrder, SheetId through Message, for
 * procedure Pm_Pr_Stop_PurchaseOrder.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Stop_PurchaseOrder")]
    public class StopPurchaseOrder : StoredProc
    {
        public string SheetId;
        public string CancelOper;
        public string CancelDate;
        public string CancelReason;
        public string Message;
    }
}
