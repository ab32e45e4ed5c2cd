/*
 * Tags PurchaseCls with procedure name rpt_pr_purchase_cls, holding date, branch, supplier and
 * ClsLevel strings plus snake_case current_page and page_size ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("rpt_pr_purchase_cls ")]
    public class PurchaseCls : StoredProc
    {
        public string BeginDate;
        public string EndDate;
        public string BranchId;
        public string SupplierId;
        public string ClsLevel;
        public int current_page;
        public int page_size;
    }
}
