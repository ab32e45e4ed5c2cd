/*
 * Tags the same-named procedure with camelCase sheetType and sheetId strings and a constructor
 * that only calls base.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Pm_Pr_To_PurchaseOrder")]
    public class Pm_Pr_To_PurchaseOrder : StoredProc
    {
        public string sheetType;
        public string sheetId;
        public Pm_Pr_To_PurchaseOrder()
            : base()
        { }
    }
}
