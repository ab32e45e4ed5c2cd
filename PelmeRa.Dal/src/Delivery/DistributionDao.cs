/*
 * Stores a distribution sheet's branches in DistributionBranch and its per-branch item quantities
 * in DistributionBranchEntry. It also builds the starting grid of stock figures used for
 * allocation. A sheet's details can be saved by calling DeleteDetail, then InsertBranch for each
 * branch and InsertBranchEntry for each branch and item.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;

namespace PelmeRa.Dal.Delivery
{
    /// <summary>
    /// 配货单的门店与门店分配数量
    /// </summary>
    public partial class DistributionDao : BaseDao
    {
        public void DeleteDetail(string sheetId)
        {
            // Both detail tables are cleared for the sheet in one batch.
            Context.Execute("delete from DistributionBranch where SheetId = @SheetId; delete from DistributionBranchEntry where SheetId = @SheetId",
                new SqlParameter("@SheetId", sheetId ?? ""));
        }

        public void InsertBranch(string sheetId, string branchId)
        {
            Context.Execute("insert into DistributionBranch(SheetId, BranchId) values(@SheetId, @BranchId)",
                new SqlParameter("@SheetId", sheetId ?? ""), new SqlParameter("@BranchId", branchId ?? ""));
        }

        public void InsertBranchEntry(string sheetId, string branchId, string itemId, double qty)
        {
            Context.Execute("insert into DistributionBranchEntry(SheetId, BranchId, ItemId, DistributionQty) values(@SheetId, @BranchId, @ItemId, @Qty)",
                new SqlParameter("@SheetId", sheetId ?? ""), new SqlParameter("@BranchId", branchId ?? ""),
                new SqlParameter("@ItemId", itemId ?? ""), new SqlParameter("@Qty", qty));
        }

        /// <summary>
        /// 配货门店(Id, Name)
        /// </summary>
        public IDataReader GetBranches(string sheetId)
        {
            // The inner join drops branches that are missing from Branch. Rows come back in FlowId
            // order.
            return Context.GetRecordReader(@"select b.Id, b.Name from DistributionBranch a
                        join Branch b on b.Id = a.BranchId where a.SheetId = @SheetId order by a.FlowId",
                new SqlParameter("@SheetId", sheetId ?? ""));
        }

        /// <summary>
        /// 门店商品分配数量
        /// </summary>
        public IDataReader GetBranchEntries(string sheetId)
        {
            return Context.GetRecordReader("select BranchId, ItemId, DistributionQty from DistributionBranchEntry where SheetId = @SheetId",
                new SqlParameter("@SheetId", sheetId ?? ""));
        }

        /// <summary>
        /// 各门店各商品的库存、在途与待配数量(分配数量从 0 起)
        /// </summary>
        public IDataReader GetDisInfo(string branchIds, string itemIds)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            // Every listed branch is paired with every listed item, so 2 branches and 3 items give
            // 6 rows. A missing Stock row shows as 0, Qty starts at 0, and InTransitInQty is
            // returned as InDeliveryQty. The prefixes "B" and "I" keep the two parameter sets
            // apart in one list. An empty list becomes "null" and yields no rows.
            string sql = @"select b.Id BranchId, b.Name BranchName, i.Id ItemId, 0 Qty,
                                  isnull(s.StockQty, 0) StockQty, isnull(s.InTransferQty, 0) InTransferQty,
                                  isnull(s.InTransitInQty, 0) InDeliveryQty
                             from Branch b cross join Item i
                        left join Stock s on s.BranchId = b.Id and s.ItemId = i.Id
                            where b.Id in (" + SqlInList.Build(branchIds, "B", ps) + @")
                              and i.Id in (" + SqlInList.Build(itemIds, "I", ps) + ")";
            return Context.GetRecordReader(sql, ps.ToArray());
        }
    }
}
