/*
 * Carries only a sheet id for Bi_Pr_Approve_PurchasePriceAdjust, and any behavior comes from the
 * StoredProc base class.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_Approve_PurchasePriceAdjust")]
    public class ApprovePurchasePriceAdjust : StoredProc
    {
        public string SheetId;
    }
}
