/*
 * Finds the ids of other unapproved elimination sheets that contain a given item, so one item is
 * not pending on two sheets.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 商品淘汰单数据持久化
    /// </summary>
    public class ItemEliminateDao : BaseDao
    {
        /// <summary>
        /// 含该商品的其它未审核淘汰单的单号
        /// </summary>
        public IDataReader CheckItem(string Id, string SheetId)
        {
            // A null ApproveFlag counts as '0' (unapproved). Distinct lists a sheet once even if
            // it has several entry rows for the item.
            string sql = @"select distinct a.Id from ItemEliminate a inner join ItemEliminateEntry b on b.SheetId=a.Id
                            where isnull(a.ApproveFlag,'0')='0' and b.ItemId=@ItemId and a.Id<>@SheetId";
            return this.Context.GetRecordReader(sql, new SqlParameter("@ItemId", Id ?? string.Empty), new SqlParameter("@SheetId", SheetId ?? string.Empty));
        }
    }
}
