/*
 * Tags StockTakingNeglect with procedure name St_Pr_StockTaking_Neglect and one SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_StockTaking_Neglect")]
    public class StockTakingNeglect : StoredProc
    {
        public string SheetId;
        public StockTakingNeglect()
        { }
    }
}
