/*
 * Tags GetItemInfo with procedure name Bi_Pr_Get_ItemInfo; its fields, in the same order, match
 * SelectItem's except that SelectItem also has Mode between Message and SQL.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_ItemInfo ")]
    public class GetItemInfo : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string SupplierId;
        public string CustomerId;
        public string ItemId;
        public string Barcode;
        public string MnemonicCode;
        public string ItemName;
        public string ItemClsId;
        public string ItemBrandId;
        public string VipClsId;
        public string IsHasItem;
        public string DCBranchName;
        public string OptionId;
        /// <summary>
        /// CurrentPage, PageSize and TotalSize are the only ints and hold 0 until set; every other
        /// field is a string that stays null.
        /// </summary>
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
        public string Message;
        public string SQL;
    }
}
