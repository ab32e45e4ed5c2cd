/*
 * Tags PSalesSummary with procedure name so_pr_query_sales_summary, with operator, grant organ, a
 * string date range and organ filters, then int paging fields.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("so_pr_query_sales_summary")]
    public class PSalesSummary : StoredProc
    {
        public string oper_no;
        public string grant_organ_no;
        public string begin_date;
        public string end_date;
        public string organ_no;
        public int current_page;
        public int page_size;
        public PSalesSummary()
            : base()
        { 
            
        }
    }
}
