/*
 * Tags QueryAnalysis with procedure name Rpt_Pr_Query_Analysis; RptId and operator context lead,
 * then date, branch, supplier, item, salesman and report-type filters, ending with int paging.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Rpt_Pr_Query_Analysis ")]
    public class QueryAnalysis : StoredProc
    {
        public string RptId;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string BeginDate;
        public string EndDate;
        /// <summary>
        /// Year and YearMonth are strings held apart from the BeginDate and EndDate range.
        /// </summary>
        public string Year;
        public string YearMonth;
        public string BranchId;
        public string BranchRegionId;//区域级别
        public string BranchClsId;//机构级别
        public string SupplierId;
        public string ItemId;
        public string ItemBarcode;
        public string ItemName;
        public string ItemClsId;//商品类别
        public string ItemBrandId;//品牌
        public string SalesManId;//业务员
        public string ServesItemFlag;
        public string PropertyId;
        public string ReportType;
        public string BeginTime;
        public string EndTime;
        /// <summary>
        /// BeginPrice and EndPrice are strings, not numbers, as are BeginTime and EndTime.
        /// </summary>
        public string BeginPrice;
        public string EndPrice;
        /// <summary>
        /// ClsLevel is the one field QueryFoshan lacks; otherwise the two classes declare the same
        /// fields in the same order.
        /// </summary>
        public string ClsLevel;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;  
    }
}
