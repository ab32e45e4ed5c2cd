/*
 * Tags PGetSheetNo with procedure name sys_pr_get_sheetno, holding SheetType, OperBranchId and
 * SheetNo strings, with a constructor that only calls base.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("sys_pr_get_sheetno")]
    public class PGetSheetNo : StoredProc
    {
        public string SheetType;
        public string OperBranchId;
        public string SheetNo;

        public PGetSheetNo()
            : base()
        { 
            
        }
    }
}
