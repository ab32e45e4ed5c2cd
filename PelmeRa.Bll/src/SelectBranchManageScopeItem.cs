/*
 * Tags the class with procedure name Bi_Pr_Select_BranchManageScopeItem, holding item filter
 * strings, ParentId, OperId, SupplierId, a lower-case sqlFilter, paging ints, Message and a
 * trailing IsJustSelectBigUnit string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Select_BranchManageScopeItem")]
    public class SelectBranchManageScopeItem : StoredProc
    {
        public string SheetType;
        public string BranchId;
        public string ItemId;
        public string Barcode;
        public string ItemName;
        public string MnemonicCode;
        public string ItemBrandId;
        public string ItemClsId;
        public string ParentId;
        public string OperId;
        public string SupplierId;
        /// <summary>
        /// sqlFilter is the only field here that starts lower-case.
        /// </summary>
        public string sqlFilter;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
        public string Message;
        public string IsJustSelectBigUnit;
    }
}
