/*
 * Tags the class with procedure name Bi_Pr_Get_ItemCheckImportList and declares eight string
 * fields, from SheetType to OptionId, followed by a double ActualQty.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_ItemCheckImportList ")]
    public class Bi_Pr_Get_ItemCheckImportList : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string DestBranchId;
        public string SupplierId;
        public string CustomerId;
        public string OptionId;
        /// <summary>
        /// ActualQty is the only non-string field; left unset it holds 0.0, while the strings stay
        /// null.
        /// </summary>
        public double ActualQty;
    }
}
