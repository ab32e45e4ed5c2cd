/*
 * Answers stock-shelf queries for an item at a branch through the inherited Context. The existence
 * checks count matching rows and return true when the count is above zero. Other members look up a
 * single shelf name, or return readers over shelf-number entries or a summed stock quantity. Every
 * string argument bound as a parameter is coalesced to an empty string, so a null input is
 * compared as an empty value instead of being passed as null.
 */
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data.SqlClient;
namespace PelmeRa.Dal.StockManage
{
    public class ItemShelfBaseDao : BaseDao
    {
        /// <summary>
        /// Returns true when at least one ItemShelfBase row refers to the given shelf area.
        /// </summary>
        public bool ExistShelfAreaId(string shelfAreaId)
        {
            string Sql = @"select count(0) from ItemShelfBase a where a.ShelfAreaId=@ShelfAreaId";
            SqlParameter[] sqlParameters = { new SqlParameter("@ShelfAreaId", shelfAreaId ?? string.Empty) };

            return BaseUtil.VarToInt(this.Context.GetScalar(Sql, sqlParameters)) > 0;
        }

        public bool ExistsItemShelfNo(string branchId, string itemId, string sheetId)
        {
            // The SheetId condition excludes the sheet being saved, so editing a sheet does not
            // count its own entry; true means another sheet already holds this item for the
            // branch.
            string Sql = @"select count(0) from ItemShelfBaseEntry a where a.SheetId <> @SheetId and a.BranchId=@BranchId and a.ItemId=@ItemId";
            SqlParameter[] sqlParameters = { new SqlParameter("@SheetId", sheetId ?? string.Empty), new SqlParameter("@BranchId", branchId ?? string.Empty),
                                            new SqlParameter("@ItemId", itemId ?? string.Empty) };

            return BaseUtil.VarToInt(this.Context.GetScalar(Sql, sqlParameters)) > 0;
        }
        public string GetItemShelfNoName(string branchId, string itemId)
        {
            string Sql = @"select area.ShelfNoName from St_V_ItemShelfArea area
                where area.BranchId=@BranchId and area.ItemId=@ItemId";
            SqlParameter[] sqlParameters = { new SqlParameter("@BranchId", branchId ?? string.Empty), new SqlParameter("@ItemId", itemId ?? string.Empty) };

            // If the view yields several rows, only the first row's ShelfNoName is used, converted
            // to text by BaseUtil.VarToStr.
            return BaseUtil.VarToStr(this.Context.GetScalar(Sql, sqlParameters));
        }


        /// <summary>
        /// Returns an open reader of Id, BranchId, ItemId and ShelfNo renamed to Name; the caller
        /// owns the reader and must close it.
        /// </summary>
        public IDataReader GetShelfNo(string branchId, string itemId)
        {

            string Sql = @"select Id,BranchId,ItemId, ShelfNo as Name from ItemShelfBaseEntry a where a.BranchId=@BranchId and a.ItemId=@ItemId";
            SqlParameter[] sqlParameters = { new SqlParameter("@BranchId", branchId ?? string.Empty), new SqlParameter("@ItemId", itemId ?? string.Empty) };

            return Context.GetRecordReader(Sql, sqlParameters);
        }

        public IDataReader GetShelfBaseTotal(string where)
        {
            // The where argument is appended after the keyword as raw SQL text, so it must be a
            // complete, non-empty condition; it may refer to any of the aliases a to g, while only
            // g.StockQty is summed.
            string Sql = @"select sum(g.StockQty) StockQty from ItemShelfBaseEntry a
                    left join ItemShelfBase b on a.SheetId=b.Id
                    left join ShelfArea c on b.ShelfAreaId=c.Id
                    left join Branch d on a.BranchId=d.Id
                    left join Item e on a.ItemId=e.Id
                    left join Unit f on e.UnitId=f.Id
                    left join Stock g on a.ItemId=g.ItemId and a.BranchId=g.BranchId 
                    where " + where;
            return Context.GetRecordReader(Sql);
        }
    }
}
