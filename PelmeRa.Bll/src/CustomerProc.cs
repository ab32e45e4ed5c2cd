/*
 * Tags CustomerProc with procedure name Bi_Pr_Select_Customer, combining operator context and
 * rights, customer id, option, region, name, mnemonic, mobile and Param strings with three paging
 * ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Select_Customer ")]
    public class CustomerProc : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string CustomerId;
        public string OptionId;
        public string CustomerRegionId;
        public string Name;
        public string MnemonicCode;
        public string Mobile;
        public string Param;
        /// <summary>
        /// CurrentPage, PageSize and TotalSize are the only ints; left unset they hold 0, while the
        /// string fields stay null.
        /// </summary>
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
