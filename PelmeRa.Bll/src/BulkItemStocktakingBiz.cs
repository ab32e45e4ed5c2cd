/*
 * Bulk-item stocktaking. Approval marks the sheet and runs a posting procedure in one transaction,
 * and two queries find which given items are not bulk items and read a bulk item's stock at a
 * branch on a date.
 */
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.StockManage;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 散装商品盘点 业务逻辑
    /// </summary>
    public partial class BulkItemStocktakingBiz : EntityBiz<BulkItemStocktakingBiz, BulkItemStocktaking>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再由 ApproveBulkItemStocktaking 过账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<BulkItemStocktaking>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveBulkItemStocktaking proc = new ApproveBulkItemStocktaking();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 给定商品(引号分隔的编码串)中不是散装商品的
        /// </summary>
        public virtual DataTable GetNoBulkItemStocktaking(string ids)
        {
            // ids reaches the DAO as one string of already-quoted codes, so the caller must build
            // that list.
            return DbUtil.ConvertTable(Get<BulkItemStocktakingDao>().GetNoBulkItemStocktaking(ids));
        }

        /// <summary>
        /// 散装商品在机构某日的库存(Bi_Pr_Select_BulkItemStock)
        /// </summary>
        public virtual DataTable GetBulkItemStocktaking(string itemId, string branchId, string operDate)
        {
            GetBulkItemStock proc = new GetBulkItemStock();
            proc.ItemId = itemId;
            proc.BranchId = branchId;
            proc.OperDate = operDate;
            // The parameters are set on the procedure object, and Session.GetProcDataTable returns
            // its result set directly, with no DbUtil conversion.
            return Session.GetProcDataTable(proc);
        }
    }
}
