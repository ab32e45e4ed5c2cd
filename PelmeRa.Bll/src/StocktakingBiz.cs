/*
 * Stocktaking entry sheet logic. Approval sets only the approval flag and stage, in one
 * transaction. The other methods ask about entry sheets and stock movement for a batch or branch,
 * through the session or StocktakingDao.
 */
using System;
using System.Collections.Generic;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.StockManage;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 盘点录入单 业务逻辑
    /// </summary>
    public partial class StocktakingBiz : EntityBiz<StocktakingBiz, Stocktaking>
    {
        /// <summary>
        /// 审核盘点录入单: 置审核标志与审批阶段; 库存差异在盘点批次审核时过账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo, string batchId)
        {
            // isApprove and batchId are not read, and no stock is posted here.
            Session.Approve<Stocktaking>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
        }

        /// <summary>
        /// 批次中未审核的录入单
        /// </summary>
        public virtual List<Stocktaking> GetNotApproveSheet(string batchId)
        {
            // The two fields pair in order with the batch Id and false, so only the batch's
            // entries with ApproveFlag false are returned.
            return Session.ListBy<Stocktaking>("BatchId;ApproveFlag", BaseUtil.VarToStr(batchId), false);
        }

        /// <summary>
        /// 批次中是否已有审核的录入单
        /// </summary>
        public virtual bool IsExistMoreBill(string batchId)
        {
            return Get<StocktakingDao>().IsExistMoreBill(batchId);
        }

        /// <summary>
        /// 批次中是否还有未审核的录入单
        /// </summary>
        public virtual bool IsExistMoreBillNApprove(string batchId)
        {
            return Get<StocktakingDao>().IsExistMoreBillNApprove(batchId);
        }

        /// <summary>
        /// 批次开始到锁库时间之间机构是否有库存流水
        /// </summary>
        public virtual bool IsExistSheetByLockTime(string branchId, DateTime batchTime, DateTime lockTime)
        {
            return Get<StocktakingDao>().IsExistSheetByLockTime(branchId, batchTime, lockTime);
        }
    }
}
