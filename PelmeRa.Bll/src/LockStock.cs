/*
 * Tags LockStock with procedure name St_Pr_Lock_Stock and one SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_Lock_Stock")]
    public class LockStock : StoredProc
    {
        public string SheetId;
        public LockStock()
        { }
    }
}
