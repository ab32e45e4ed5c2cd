/*
 * Declares GetPromotionAccount's first five fields in the same order, without the two amounts, for
 * procedure Bi_Pr_Get_Promotion_Item.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_Promotion_Item")]
    public class GetPromotionItem : StoredProc
    {
        public string PModel;
        public string ItemId;
        public double ActualQty;
        public string BranchId;
        public string VipId;
    }
}
