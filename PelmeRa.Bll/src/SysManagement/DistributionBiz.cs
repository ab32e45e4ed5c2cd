/*
 * Handles the distribution sheet. Approval flags the sheet, records its approval stage and runs
 * the ApproveDistribution procedure, whose message goes back to the caller. The detail has two
 * levels, branches on the sheet and item quantities per branch; EditDistributionDetail rewrites
 * both after one delete. The read methods return branches, per-branch allocations, and stock and
 * in-transit figures as DataTables.
 */
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 配货单 业务逻辑
    /// </summary>
    public partial class DistributionBiz : EntityBiz<DistributionBiz, Distribution>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再按门店分配生成配送; 过程的说明写入 message
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, ref string message)
        {
            // The approval flag and stage are set before the procedure runs, and all three steps
            // sit under the method's [Transaction] attribute.
            Session.Approve<Distribution>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveDistribution proc = new ApproveDistribution();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
            // The procedure's Message replaces whatever the caller passed in through ref message.
            message = BaseUtil.VarToStr(proc.Message);
        }

        /// <summary>
        /// 重写配货单的门店与门店分配数量
        /// </summary>
        [Transaction]
        public virtual void EditDistributionDetail(string sheetId, List<DistributionBranch> branches, List<DistributionBranchEntry> entries)
        {
            DistributionDao dao = Get<DistributionDao>();
            // Existing detail for the sheet is deleted first, so the lists passed in replace what
            // was stored; empty lists leave the sheet with none.
            dao.DeleteDetail(sheetId);
            foreach (DistributionBranch b in branches)
            {
                // Branches are inserted before entries, each in list order.
                dao.InsertBranch(sheetId, b.BranchId);
            }
            foreach (DistributionBranchEntry e in entries)
            {
                // Entries are written as given: branch, item and DistributionQty.
                dao.InsertBranchEntry(sheetId, e.BranchId, e.ItemId, e.DistributionQty);
            }
        }

        /// <summary>
        /// 配货门店(Id, Name)
        /// </summary>
        public virtual DataTable GetDistributionBranch(string sheetId)
        {
            return DbUtil.ConvertTable(Get<DistributionDao>().GetBranches(sheetId));
        }

        /// <summary>
        /// 门店商品分配数量(BranchId, ItemId, DistributionQty)
        /// </summary>
        public virtual DataTable GetDistributionBranchEntry(string sheetId)
        {
            return DbUtil.ConvertTable(Get<DistributionDao>().GetBranchEntries(sheetId));
        }

        /// <summary>
        /// 门店(引号分隔)与商品(引号分隔)的库存与在途数量
        /// </summary>
        public virtual DataTable GetDisInfo(string branchIds, string itemIds)
        {
            // branchIds and itemIds are passed as the quoted strings the caller builds; nothing is
            // split here.
            return DbUtil.ConvertTable(Get<DistributionDao>().GetDisInfo(branchIds, itemIds));
        }
    }
}
