/*
 * Tags ApproveQuotationForm with procedure name Sm_Pr_Approve_QuotationForm and holds a single
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Sm_Pr_Approve_QuotationForm")]
    public class ApproveQuotationForm : StoredProc
    {
        public string SheetId;
        public ApproveQuotationForm()
        { }
    }
}
