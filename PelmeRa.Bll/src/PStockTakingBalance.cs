/*
 * Tags PStockTakingBalance with procedure name St_Pr_StockTaking_Balance and a single SheetId
 * string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_StockTaking_Balance")]
    public class PStockTakingBalance : StoredProc
    {
        public string SheetId;
        public PStockTakingBalance()
        { }
    }
}
