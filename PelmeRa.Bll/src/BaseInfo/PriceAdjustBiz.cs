/*
 * Approves price-adjustment sheets and offers two lookups: the branch ids of a branch group,
 * through a stored procedure, and other sheets holding the same item, through PriceAdjustDao.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;
using System.Data;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Bll.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// PriceAdjust业务逻辑组件。
    /// </summary>
    public class PriceAdjustBiz : EntityBiz<PriceAdjustBiz, PriceAdjust>
    {
        /// <summary>
        /// 审批处理
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <param name="isApprove"></param>
        /// <param name="userNo"></param>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // Writes the approval record first, then the maximum stage, then runs the
            // ApprovePriceAdjust procedure with its TimeOut set to 120, all under the Transaction
            // attribute.
            Session.Approve<PriceAdjust>(sheetNo, userNo);

            BizShare.SetMaxStage(this, sheetNo);

            ApprovePriceAdjust myProc = new ApprovePriceAdjust();
            myProc.SheetId = sheetNo;
            myProc.TimeOut = 120;
            Session.ExecProc(myProc);

        }

        public virtual string GetBranchIds(string BranchGroupId)
        {
            // The branch ids are read from the procedure's BranchIds output after ExecProc
            // returns.
            PromotionGetBranchIds myProc = new PromotionGetBranchIds();
            myProc.BranchGroupId = BranchGroupId;
            Session.ExecProc(myProc);
            return myProc.BranchIds;
        }

        public virtual DataTable GetSameItemSheetId(string id, string priceFlag, string branchId)
        {
            return DbUtil.ConvertTable(Get<PriceAdjustDao>().GetSameItemSheetId(id, priceFlag, branchId));
        }
    }
}
