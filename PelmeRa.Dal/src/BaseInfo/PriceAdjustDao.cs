/*
 * Finds items that also appear in other unapproved price adjustment sheets of the same price type
 * whose branch lists overlap the given one. It returns a reader of sheet Id and ItemId.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 商品调价单数据持久化
    /// </summary>
    public class PriceAdjustDao : BaseDao
    {
        /// <summary>
        /// 其它未审核的同类调价单(同价格类型, 门店有交集)中的商品: 列 Id(单号), ItemId。
        /// branchId 为逗号分隔的门店列表, 为空时不按门店过滤。
        /// </summary>
        public IDataReader GetSameItemSheetId(string id, string priceFlag, string branchId)
        {
            List<SqlParameter> parameters = new List<SqlParameter>
            {
                new SqlParameter("@SheetId", id ?? string.Empty),
                new SqlParameter("@PriceFlag", priceFlag ?? string.Empty)
            };
            string sql = @"select a.Id,b.ItemId from PriceAdjust a inner join PriceAdjustEntry b on b.SheetId=a.Id
                            where isnull(a.ApproveFlag,'0')='0' and a.Id<>@SheetId and a.PriceFlag=@PriceFlag";
            // Blank entries and duplicates are dropped. When nothing is left, no branch condition
            // is added and every branch matches.
            string[] branches = BaseUtil.VarToStr(branchId).Split(',').Select(b => b.Trim()).Where(b => b != "").Distinct().ToArray();
            if (branches.Length > 0)
            {
                // Each branch gets its own parameter. The stored list has ';' turned into ',' and
                // spaces removed before it is wrapped in commas, so "001" matches "002; 001" but
                // not "0011".
                sql += " and (" + string.Join(" or ", branches.Select((b, i) => "charindex(','+@BranchId" + i + "+',',','+replace(replace(a.BranchId,';',','),' ','')+',')>0")) + ")";
                parameters.AddRange(branches.Select((b, i) => new SqlParameter("@BranchId" + i, b)));
            }
            return this.Context.GetRecordReader(sql, parameters.ToArray());
        }
    }
}
