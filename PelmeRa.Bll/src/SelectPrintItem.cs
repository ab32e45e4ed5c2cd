/*
 * Tags SelectPrintItem with procedure name Bi_Pr_SelectPrint_Item, holding operator, branch and
 * item filter strings, SupplierId, OptionId, three paging ints and a trailing Message.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_SelectPrint_Item")]
    public class SelectPrintItem : StoredProc
    {
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string ItemId;
        public string Barcode;
        public string MnemonicCode;
        public string ItemName;
        public string ItemClsId;
        public string ItemBrandId;
        public string SupplierId;
        public string OptionId;
        /// <summary>
        /// Unset, the paging ints are 0 and the string fields null.
        /// </summary>
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
        public string Message; 
    }
}
