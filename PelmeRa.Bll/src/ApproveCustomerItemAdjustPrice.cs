/*
 * Tags ApproveCustomerItemAdjustPrice with procedure name Sm_Pr_Approve_CustomerItemAdjustPrice;
 * its only field is the SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Sm_Pr_Approve_CustomerItemAdjustPrice")]
    public class ApproveCustomerItemAdjustPrice : StoredProc
    {
        public string SheetId;
        public ApproveCustomerItemAdjustPrice()
        { }
    }
}
