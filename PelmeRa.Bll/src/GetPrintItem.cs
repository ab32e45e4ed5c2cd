/*
 * Tags GetPrintItem with procedure name Bi_DetailPrintGet_Item and declares ten strings: operator
 * and branch, ItemIdstr, sheet id and type, a BeginDate and EndDate range kept as text,
 * ItemSelectDate and Message.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_DetailPrintGet_Item ")]
    public class GetPrintItem : StoredProc
    {
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string ItemIdstr;
        public string SheetId;
        public string SheetType;
        public string BeginDate;
        public string EndDate;
        public string ItemSelectDate;
        public string Message;
    }
}
