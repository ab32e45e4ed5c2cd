/*
 * Tags PromotionGetBranchIds with procedure name Promotion_get_BranchIds, holding a BranchGroupId
 * string and a plural BranchIds string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Promotion_get_BranchIds")]
    public class PromotionGetBranchIds : StoredProc
    {
        public string BranchGroupId;
        public string BranchIds;
        public PromotionGetBranchIds()
            : base()
        { 
            
        }
    }
}
