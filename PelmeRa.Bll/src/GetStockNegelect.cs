/*
 * Passes a batch id, date and zero flags, a stock quantity condition and an item class, plus
 * paging ints, to St_Pr_Query_StockNegelect.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("St_Pr_Query_StockNegelect")]
    public class GetStockNegelect : StoredProc
    {
        public string BatchId;
        public string DateFlag;
        public string ZeroFlag;
        public string ConditionStockQty;
        public string ItemClsId;

        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
