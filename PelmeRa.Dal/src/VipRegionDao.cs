/*
 * Maintains the VipRegion tree, where a child's Id is built as the parent Id plus a zero-padded
 * segment. Delete refuses to remove a region that members use or that has children. ListForTree
 * returns each region with its child count, and GetMaxId computes the next child code under a
 * parent.
 */
using PelmeRa.Model;
using LanteTec.Dal;
using System;
using System.Data;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
	public class VipRegionDao : BaseDao
	{
        /// <summary>
        /// 删除
        /// </summary>
        public void Delete(string key)
        {
            // The member check runs before the child check; the first one that finds rows throws
            // with a message and nothing is deleted.
            string sql = " select count(1) from Vip where VipRegionId=" + SqlUtil.GetSQLValue(key);
            if (BaseUtil.VarToInt(Context.GetScalar(sql)) > 0)
            {
                throw new Exception("区域编码[" + key + "]已被会员档案使用，不能删除!");
            }
            sql = " select count(1) from VipRegion where ParentId=" + SqlUtil.GetSQLValue(key);
            if (BaseUtil.VarToInt(Context.GetScalar(sql)) > 0)
            {
                throw new Exception("区域编码[" + key + "]存在下级，不能删除!");
            }
            Context.Execute("delete from VipRegion where Id=" + SqlUtil.GetSQLValue(key));
        }

        /// <summary>
        /// strWhere is appended after "where 1=1", so it must be empty or start with a clause such
        /// as " and …".
        /// </summary>
        public IDataReader ListForTree(string strWhere)
        {
            // The derived table counts rows per ParentId, and joining it on a.Id gives each region
            // its number of children. For example, 01 with children 0101 and 0102 gets 2, while a
            // leaf gets NULL rather than 0.
            string sql = @" select
                            a.Id,
                            a.Name,                     
                            isnull(a.ParentId,'')as ParentId,
                            b.count from VipRegion a left join
                            (select isnull(ParentId,'') as ParentId,count(ParentId) as count from VipRegion  group by ParentId) b
                            on a.Id=b.ParentId  where 1=1 " + strWhere;
            return Context.GetRecordReader(sql);

        }

        /// <summary>
        /// 获取下一个编码
        /// </summary>
        /// <param name="ParentRegionNo">上级编码</param>
        /// <param name="levelLength">当前层长度</param>
        public string GetMaxId(string ParentRegionNo,int levelLength)
        {
            string sql = @" select Max(Id) 
                                            from VipRegion
                                           where ParentId=@ParentId 
                                       ";
            string id = BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@ParentId", ParentRegionNo ?? "") }));
            // First child: ParentRegionNo "01" with levelLength 2 gives "0101".
            if (string.IsNullOrEmpty(id))
            {
               string num = "1";
                return ParentRegionNo+num.PadLeft(levelLength,'0');
            }
            try
            {
               // Later children increment the current maximum and pad it to the same length:
               // "0102" becomes 103, padded to "0103".
               string retid=(BaseUtil.VarToInt(id) + 1).ToString().PadLeft(id.Length, '0');
               // When the increment adds a digit, e.g. "9999" to "10000", the length changes and
               // null is returned instead of a code.
               if (id.Length != retid.Length)
               {
                   return null;
               }
               else
               {
                   return retid;
               }

            }
            catch
            {
                // Any exception while computing the next code also yields null.
                return null;
            }
        }
	}
}
