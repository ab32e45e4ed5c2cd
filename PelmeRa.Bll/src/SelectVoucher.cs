/*
 * Tags SelectVoucher with procedure name Bi_Pr_Select_Voucher and declares nine string filters and
 * three paging ints; SelectVoucherProc names the same procedure with more fields.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Select_Voucher ")]
    public class SelectVoucher : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string BranchId;
        public string SupplierId;
        public string CustomerId;
        public string VoucherId;
        public string OptionId;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;    
    }
}
