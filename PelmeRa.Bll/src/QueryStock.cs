/*
 * Tags QueryStock with procedure name Rpt_Pr_Query_Stock, the attribute still applying across the
 * blank line; it holds report id, operator rights, a string date range, branch and item filters
 * and three paging ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Rpt_Pr_Query_Stock ")]
        
    public class QueryStock : StoredProc
    {
        public string RptId;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string BeginDate;
        public string EndDate;
        public string BranchId;
        public string ItemId;
        public string ItemBarcode;
        public string ItemName;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;   
    }
}
