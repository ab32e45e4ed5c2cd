/*
 * Tags the class with procedure name Pm_Pr_Stop_DirectDeliveryOrder, holding SheetId, CancelOper,
 * a string CancelDate, CancelReason and Message.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_Stop_DirectDeliveryOrder")]
    public class StopDirectDeliveryOrder : StoredProc
    {
        public string SheetId;
        public string CancelOper;
        public string CancelDate;
        public string CancelReason;
        public string Message;
    }
}
