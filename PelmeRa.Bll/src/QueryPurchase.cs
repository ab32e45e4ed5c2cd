/*
 * Tags QueryPurchase with procedure name rpt_pr_query_purchase, holding Id, Barcode, Name and Size
 * strings, real_qty and real_amt doubles, and snake_case paging ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("rpt_pr_query_purchase ")]
    public class QueryPurchase : StoredProc
    {
        public string Id;
        public string Barcode;
        public string Name;
        public string Size;
        public double real_qty;
        public double real_amt;
        public int current_page;
        public int page_size;
    }
}
