/*
 * Collects a check type and id, a barcode, a sheet, a branch, a member class, a date range and
 * three flag strings for Pr_Pr_Check_GifItem.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Pr_Pr_Check_GifItem")]
    public  class PmCheckGifItem :StoredProc
    {
        public string CheckType;
        public string CheckId;
        public string Barcode;
        public string SheetId;
        public string BranchId;
        public string VipClsId;
        public string BeginDate;
        public string EndDate;
        /// <summary>
        /// BranchFlag, VipFlag and PlanFlag are strings, not booleans.
        /// </summary>
        public string BranchFlag;
        public string VipFlag;
        public string PlanFlag;
    }
}
