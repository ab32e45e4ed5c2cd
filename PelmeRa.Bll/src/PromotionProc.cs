using LanteTec.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// Paged promotion selection for the promotion picker, scoped by operator and super-grant flag.
    /// </summary>
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Select_Promotion")]
    public class PromotionProc : StoredProc
    {
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string PromotionId;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
