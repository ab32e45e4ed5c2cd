/*
 * Holds a date range and filters for branch, member class, recharge, scheme, operator, member,
 * memo, status and grant flag, plus paging, for Rpt_Pr_Query_RechargeStagingLimitFlow.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Rpt_Pr_Query_RechargeStagingLimitFlow")]
    public class GetRechargeStagingLimitFlow : StoredProc
    {
       /// <summary>
       /// The dates are kept as strings, so this class does no date parsing or validation.
       /// </summary>
       public string BeginDate;
        public string EndDate;
        public string BranchId;
        public string VipClsId;
        public string RechargeId;
        public string RechargeSchemeId;
        public string OperId;
        public string VipId;
        public string Memo;
        public string Status;
        public string OperSuperGrantFlag;

        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
