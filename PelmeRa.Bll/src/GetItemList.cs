/*
 * Tags GetItemList with procedure name St_Pr_Get_StockTalkingInfo_by_ItemIdList; it follows
 * Bi_Pr_Get_ItemCheckImportList's field order, with an ItemIdList string inserted after CustomerId
 * and a Messages string, plural, at the end.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("St_Pr_Get_StockTalkingInfo_by_ItemIdList")]
    public class GetItemList : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string DestBranchId;
        public string SupplierId;
        public string CustomerId;
        public string ItemIdList;
        public string OptionId;
        public double ActualQty;
        public string Messages;   
    }
}
