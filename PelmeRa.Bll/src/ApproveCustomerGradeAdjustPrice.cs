/*
 * Tags ApproveCustomerGradeAdjustPrice with procedure name Sm_Pr_Approve_CustomerGradeAdjustPrice;
 * its only field is the SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Sm_Pr_Approve_CustomerGradeAdjustPrice")]
    public class ApproveCustomerGradeAdjustPrice : StoredProc
    {
        public string SheetId;
        public ApproveCustomerGradeAdjustPrice()
        { }
    }
}
