/*
 * Tags GetDateilListItem with procedure name Get_Dateil_ListItem and declares twelve string
 * fields: sheet type, operator and branch, supplier and customer, item, class and brand ids,
 * VipClsId, IsHasItem and DCBranchName.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Get_Dateil_ListItem")]
    public class GetDateilListItem : StoredProc
    {
        public string SheetType;
        public string OperId;
        public string OperBranchId;
        public string BranchId;
        public string SupplierId;
        public string CustomerId;
        public string ItemId;
        public string ItemClsId;
        public string ItemBrandId;
        public string VipClsId;
        public string IsHasItem;
        public string DCBranchName;
    }
}
