/*
 * Tags ApproveGiftStockAdjust with procedure name Vip_Pr_Approve_GiftStockAdjust and holds a
 * single SheetId string.
 */
using LanteTec.Dal;

namespace PelmeRa.Bll
{
    [LanteTec.Dal.ProcAttribute("Vip_Pr_Approve_GiftStockAdjust")]
    public class ApproveGiftStockAdjust : StoredProc
    {
        public string SheetId;
        public ApproveGiftStockAdjust()
        { }
    }
}
