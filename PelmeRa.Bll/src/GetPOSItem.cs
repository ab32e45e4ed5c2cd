/*
 * Tags GetPOSItem with procedure name Bi_Pr_Get_POS_Item, with ItemId, a double ActualQty, then
 * BranchId, POSStorageId, VipId and Message strings.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_POS_Item")]
    public class GetPOSItem : StoredProc
    {       
        public string ItemId;
        public double ActualQty;
        public string BranchId;
        public string POSStorageId;
        public string VipId;
        public string Message;
    }
}
