/*
 * Declares the same eight strings and ActualQty as Bi_Pr_Get_ItemCheckImportList, in the same
 * order, for procedure Bi_Pr_Get_ItemImportList, then adds ItemIds and VipClsId strings.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_ItemImportList ")]
    public class Bi_Pr_Get_ItemImportList : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string DestBranchId;
        public string SupplierId;
        public string CustomerId;
        public string OptionId;
        public double ActualQty;
        public string ItemIds;
        public string VipClsId;
    }
}
