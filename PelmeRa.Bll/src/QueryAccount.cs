/*
 * Tags QueryAccount with procedure name Rpt_Pr_Query_Account: RptId and operator rights first, a
 * string date range and BranchId, then id-and-name pairs for supplier, customer and allied shop,
 * ending in paging ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Rpt_Pr_Query_Account ")]
    public class QueryAccount : StoredProc
    {
        public string RptId;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string BeginDate;
        public string EndDate;
        public string BranchId;
        public string SupplierId;
        /// <summary>
        /// Each party appears as two strings, an id and a name, so either can be supplied.
        /// </summary>
        public string SupplierName;
        public string CustomerId;
        public string CustomerName;
        public string AlliedShopId;
        public string AlliedShopName;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;   
    }
}
