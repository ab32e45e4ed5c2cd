/*
 * Tags ApproveStockAdjust with procedure name St_Pr_Approve_StockAdjust and gives it one SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_Approve_StockAdjust")]
    public class ApproveStockAdjust : StoredProc
    {
        public string SheetId;
        public ApproveStockAdjust()
        { }
    }
}
