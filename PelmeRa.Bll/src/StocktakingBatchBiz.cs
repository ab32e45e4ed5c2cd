/*
 * Stocktaking batch logic. Queries for a branch's unapproved sheets, deliveries not yet received
 * and open batches come from StocktakingBatchDao as DataTables. Voiding works on the batch entity,
 * and delete checks use the CheckDelete procedure.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.StockManage;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 盘点批次 业务逻辑
    /// </summary>
    public partial class StocktakingBatchBiz : EntityBiz<StocktakingBatchBiz, StocktakingBatch>
    {
        /// <summary>
        /// 盘点范围内机构的未审核单据
        /// </summary>
        public virtual DataTable GetNotApproveSheet(string branchId, string rangeFlag, string itemClsIds)
        {
            return DbUtil.ConvertTable(Get<StocktakingBatchDao>().GetNotApproveSheet(branchId, rangeFlag, itemClsIds));
        }

        /// <summary>
        /// 盘点范围内机构未做收货的配送单
        /// </summary>
        public virtual DataTable GetNotReceivingOfDelivery(string branchId, string rangeFlag, string itemClsIds)
        {
            return DbUtil.ConvertTable(Get<StocktakingBatchDao>().GetNotReceivingOfDelivery(branchId, rangeFlag, itemClsIds));
        }

        /// <summary>
        /// 机构未审核、未作废的盘点批次
        /// </summary>
        public virtual DataTable GetStocktakingBatchInfo(string branchId)
        {
            return DbUtil.ConvertTable(Get<StocktakingBatchDao>().GetStocktakingBatchInfo(branchId));
        }

        /// <summary>
        /// 作废盘点批次
        /// </summary>
        public virtual void IsDestroy(string id)
        {
            // Voiding loads the batch, sets DestroyFlag to "1" and saves it, so the record itself
            // is kept.
            StocktakingBatch batch = Session.Load<StocktakingBatch>(id);
            batch.DestroyFlag = "1";
            Session.Update(batch);
        }

        /// <summary>
        /// 检查盘点批次能否删除
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            // msg is cleared first, so callers see empty text whenever the batch may be deleted.
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "StocktakingBatch";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // RetParm -1 means the batch is still in use: the key goes into the message and false
            // is returned. Any other value allows deletion.
            if (cd.RetParm == -1)
            {
                msg = "盘点批次[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }
            return true;
        }
    }
}
