/*
 * Tags GetItemByCls with procedure name St_Pr_Get_Item_ByItemCls, holding item filter strings with
 * both an ItemClsIdStr and a single ItemClsId, three paging ints and a trailing SQL string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_Get_Item_ByItemCls")]
    public class GetItemByCls : StoredProc
    {
        public string SheetId;
        public string SheetType;
        public string ItemClsIdStr;
        public string ItemId;
        public string ItemClsId;
        public string Barcode;
        public string MnemonicCode;
        public string ItemName;
        public string ItemBrandId;
        public string OperId;
        /// <summary>
        /// The paging ints default to 0 when not assigned.
        /// </summary>
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
        public string SQL;
    }
}
