/*
 * Tags PSalesDetail with procedure name so_pr_query_sales_detail; it keeps PSalesSummary's first
 * five fields in order and inserts sheet, customer, item, pre_status and status filters before
 * paging.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("so_pr_query_sales_detail")]
    public class PSalesDetail : StoredProc
    {
        public string oper_no;
        public string grant_organ_no;
        public string begin_date;
        public string end_date;
        public string organ_no;
        public string sheet_no;
        public string cust_no;
        public string item_no;
        public string pre_status;
        public string status;
        /// <summary>
        /// current_page and page_size are ints that default to 0; no total-size field sits beside
        /// them.
        /// </summary>
        public int current_page;
        public int page_size;
        public PSalesDetail()
            : base()
        { 
            
        }
    }
}
