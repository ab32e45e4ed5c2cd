/*
 * Tags ApproveStockingBatch with procedure name St_Pr_Approve_StockingBatch and holds a single
 * SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_Approve_StockingBatch")]
    public class ApproveStockingBatch : StoredProc
    {
        public string SheetId;
        public ApproveStockingBatch()
        { }
    }
}
