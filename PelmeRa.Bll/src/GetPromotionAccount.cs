/*
 * Tags GetPromotionAccount with procedure name Bi_Pr_Get_Promotion_Account; ActualQty, SheetAmt
 * and OriginalAmt are doubles and the other fields strings.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Bi_Pr_Get_Promotion_Account")]
    public class GetPromotionAccount : StoredProc
    {
        public string PModel;//模式:sheet/注单  item/按商品
        public string ItemId;//商品编码
        public double ActualQty;//数量
        public string BranchId;//门店
        public string VipId;//会员卡号
        /// <summary>
        /// SheetAmt and OriginalAmt stay 0.0 when not assigned.
        /// </summary>
        public double SheetAmt;
        public double OriginalAmt;
    }
}
