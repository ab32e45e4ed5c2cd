/*
 * Uses StopPurchaseOrder's five-string cancel layout, SheetId to Message, for procedure
 * Sm_Pr_Stop_SalesOrder.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Sm_Pr_Stop_SalesOrder")]
    public class StopSalesOrder : StoredProc
    {
        public string SheetId;
        public string CancelOper;
        public string CancelDate;
        public string CancelReason;
        public string Message;
    }
}
