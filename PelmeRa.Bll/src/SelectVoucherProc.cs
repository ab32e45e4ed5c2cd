/*
 * Names the same procedure as SelectVoucher with a wider field set: an OperDateFrom and OperDateTo
 * string range before the shared fields, plus DestBranchId, Param, Memo and ValidityDate.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Select_Voucher ")]
    public class SelectVoucherProc : StoredProc
    {
        public string OperDateFrom;
        public string OperDateTo;
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string BranchId;
        public string DestBranchId;
        public string SupplierId;
        public string CustomerId;
        public string VoucherId;
        public string Param;
        public string Memo;
        public string OptionId;
        /// <summary>
        /// ValidityDate, like the OperDate range, is a string rather than a DateTime.
        /// </summary>
        public string ValidityDate;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;       
    }
}
