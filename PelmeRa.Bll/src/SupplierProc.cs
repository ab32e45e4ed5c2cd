/*
 * Tags SupplierProc with procedure name Bi_Pr_Select_Supplier, holding operator rights, supplier
 * id, name, region and mnemonic filters, Param and OptionId, then three paging ints that default
 * to 0.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Select_Supplier ")]
    public class SupplierProc : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string SupplierId;
        public string Name;
        public string SupplierRegionId;
        public string MnemonicCode;
        public string Param;
        public string OptionId;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;   
    }
}
