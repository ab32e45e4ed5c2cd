/*
 * Holds a batch id, a contains-no-diff-items flag, item, barcode, class and brand filters, and
 * paging ints for St_Pr_Query_StockDiff.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("St_Pr_Query_StockDiff")]
    public class GetStockDiff : StoredProc
    {
        public string BatchId;
        public string ContainsNoDiffItems;
        public string ItemId;
        public string Barcode;
        public string ItemClsId;
        public string ItemBrandId;

        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
