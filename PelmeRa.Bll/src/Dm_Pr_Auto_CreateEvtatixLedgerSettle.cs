/*
 * Tags the same-named procedure with string Type and SheetArray fields and an int SuccessNum that
 * is 0 until set.
 */
using System;
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Dm_Pr_Auto_CreateEvtatixLedgerSettle")]
    public class Dm_Pr_Auto_CreateEvtatixLedgerSettle : StoredProc
    {
        public string Type;
        public string SheetArray;
        public int SuccessNum;
      
    }
}
