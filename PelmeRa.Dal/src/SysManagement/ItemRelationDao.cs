/*
 * Queries and updates item relations, where each ItemIdTop row points at an ItemId. It also looks
 * up an item by id or barcode and builds a monthly retail sales summary per branch.
 */
#region Using

using System.Data;
using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
	/// <summary>
	/// ItemRelationDao 的摘要说明。
	/// </summary>
	public class ItemRelationDao:BaseDao
    {
        #region 扩展接口

        public IDataReader SelectItemRelationDao(string where)
        {
            
            // The trailing where 1=1 lets the caller's where text be appended as it is, so that
            // text must begin with a connector such as and.
            string sql = @" select a.ItemIdTop,a.ItemNameTop,a.ItemId,b.Barcode,b.Name,c.Name ItemClsName,d.Name UnitName,b.Size,b.RetailPrice from ItemRelation a
                left join Item b on b.Id=a.ItemId
                left join ItemCls c on c.Id = b.ItemClsId
                left join Unit d on d.Id = b.UnitId where 1=1";
            sql += where;
            return Context.GetRecordReader(sql);
        }

        public IDataReader GetItemId(string str)
        {
            // One parameter is matched against both Id and Barcode, so a code can return two rows
            // if it is one item's Id and another item's barcode.
            string sql = "select Id from Item where Id=@Str or Barcode=@Str ";
            SqlParameter[] parms = { new SqlParameter("@Str", str ?? string.Empty) };
            return Context.GetRecordReader(sql, parms);
        }


        public void ItemRelationInsert(string ItemIdTop, string ItemId)
        {
            // This updates rather than inserts: it sets ItemId on every row with the given
            // ItemIdTop, and no row is created when none match.
            Context.Execute("update ItemRelation set ItemId=" + SqlUtil.GetSQLValue(ItemId) + " where ItemIdTop=" + SqlUtil.GetSQLValue(ItemIdTop));
        }


        public IDataReader GetSaleStat()
        {
            // Sums Amount of Retail rows with SellWay 'A' per branch and per month key, which is
            // the year followed by a two-digit month: month 3 gives year plus '03', month 11 gives
            // year plus '11'. Branch and BranchRegion are inner-joined, so a branch without a
            // matching region is dropped. The property name falls back to '' when no
            // BranchProperty matches. Ordering by the padded key sorts the months chronologically
            // within each branch.
            string sql = @"
select t.*,isnull(bp.Name,'') BranchPropertyName from
(select b.Property,b.Name BranchName,b.BranchRegion,b.ParentId,c.* ,br1.Name BranchRegionName
   from Branch b, BranchRegion br1,(
select r.BranchId, (cast(datepart(year,r.OperDate) as varchar)+ (case when (datepart(month,r.OperDate))>=10 then (cast(datepart(month,r.OperDate) as varchar)) else ('0'+(cast(datepart(month,r.OperDate) as varchar))) end)) StatDate,sum(r.Amount) SalesSum
  FROM Retail r where SellWay='A'
group by r.BranchId,(cast(datepart(year,r.OperDate) as varchar)+ (case when (datepart(month,r.OperDate))>=10 then (cast(datepart(month,r.OperDate) as varchar)) else ('0'+(cast(datepart(month,r.OperDate) as varchar))) end)) 
) c 
where b.Id=c.BranchId and  b.BranchRegion=br1.id
) t left join BranchProperty bp on t.Property=bp.Id 
order by t.BranchName,t.StatDate
";
            return Context.GetRecordReader(sql);
        }

        #endregion
    }
}
