/*
 * Tags SelectSheetList with procedure name Bi_Pr_Select_SheetList, holding sheet type and id,
 * sheet and approving operators, operator rights, source and destination branch, and paging ints.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Select_SheetList")]
    public class SelectSheetList : StoredProc
    {
        public string SheetType;
        /// <summary>
        /// SheetID ends in a capital D, unlike the SheetId fields of other classes.
        /// </summary>
        public string SheetID;
        public string SheetOperId;
        public string OperId;
        public string ApproveOper;
        public string OperBranchId;
        public string OperSuperGrantFlag;
        public string BranchId;
        public string DestBranchId;
        public int CurrentPage;
        public int PageSize;
        public int TotalSize;
    }
}
