/*
 * Gathers pay flow report filters for the procedure named in its attribute: operator and grant
 * flag, date and time ranges, branch region and class, cashier, sheet, pay flag, member, card and
 * a non-business item setting, plus paging.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Rpt_Pr_Query_PayFlow ")]
    public class QueryPayFlow : StoredProc
    {
        #region
        /// <summary>
        /// Every filter field in this region is a string that is null until set, and only the
        /// paging fields below it are ints.
        /// </summary>
        public string RptId;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string BeginDate;
        public string EndDate;
        public string BranchId;
        public string BranchRegionId;
        public string BranchClsId;
        public string CashierId;
        public string ReportType;  // formtype
        public string BeginTime;
        public string EndTime;
        public string DateType;   // 时间类型
        public string DateModel;  //  对日，周，月的每天进行汇总
        public string SheetId;    // 单据号
        public string PayFlag;    // 付款方式
        public string VipId;
        public string VipClsId;
        public string CardId;
        public string NonBusinessItem;
        #endregion

        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
