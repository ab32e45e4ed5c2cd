/*
 * Tags ReceivingNoteDetail with procedure name rpt_pr_query_ReceivingNote and declares eight
 * string filters with No or NO suffixes rather than Id, then snake_case current_page and page_size
 * ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("rpt_pr_query_ReceivingNote ")]
    public class ReceivingNoteDetail : StoredProc
    {
        public string BeginDate;
        public string EndDate;
        public string ItemNO;
        public string ItemSubNO;
        public string ItemName;
        public string SupplierNo;
        public string SheetNO;
        public string OperNO;
        public int current_page;
        public int page_size;
    }
}
