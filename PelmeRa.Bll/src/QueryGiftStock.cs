/*
 * Tags QueryGiftStock with procedure name Rpt_Pr_Query_Vip, which does not follow the class name,
 * and adds GiftId after ItemName to QueryStock's fields; the attribute applies across the blank
 * line.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Rpt_Pr_Query_Vip ")]
        
    public class QueryGiftStock : StoredProc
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
        public string GiftId;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;   
    }
}
