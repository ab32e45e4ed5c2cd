/*
 * Maintains the BranchRegion tree, in which a child id is built as the parent id followed by a
 * fixed-width segment. ListForTree returns each region with its parent and child count, and
 * GetMaxId computes the next child id under a parent. GetParentBranchRegion returns a region only
 * while its depth, read from the id length, is below the configured number of levels.
 */
using System.Linq;
using System.Data.SqlClient;
using ZalvoRa.Core;
using System.Data;
using LanteTec.Dal;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
    /// <summary>
    /// 门店区域数据操作层接口类
    /// </summary>
    public class BranchRegionDao : BaseDao
    {
        #region 继承自BaseDao的接口

        /// <summary>
        /// 删除门店区域
        /// </summary>
        /// <param name="key">门店区域Id</param>
        public void Delete(string key)
        {
            Context.Execute("delete from BranchRegion where Id=" + SqlUtil.GetSQLValue(key));
        }
        #endregion

        public IDataReader ListForTree(string where = "")
        {
            // The subquery counts children per parent; the left join leaves count NULL for leaf
            // regions, and a null ParentId is returned as an empty string. The where argument is
            // appended after "where 1=1" and must start with AND.
            string sql = @" select
                            a.Id,
                            a.Name,                     
                            isnull(a.ParentId,'')as ParentId,
                            b.count from BranchRegion a left join
                            (select isnull(ParentId,'') as ParentId,count(ParentId) as count from BranchRegion  group by ParentId) b
                            on a.Id=b.ParentId  where 1=1 " + where;
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 获取最大Id;
        /// </summary>
        /// <param name="ParentRegionNo"></param>
        /// <param name="levelLength"></param>
        /// <returns></returns>
        public string GetMaxId(string ParentRegionNo, int levelLength)
        {
            string strSql = @" select Max(Id) 
                                            from BranchRegion
                                           where ParentId=@ParentId 
                                       ";
            string data = BaseUtil.VarToStr(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@ParentId", ParentRegionNo ?? string.Empty) }));
            // No child exists yet, so the first id is the parent id followed by 1 padded to
            // levelLength: parent 01 with levelLength 2 gives 0101.
            if (string.IsNullOrEmpty(data))
            {
                string strMost = "1";
                return ParentRegionNo + strMost.PadLeft(levelLength, '0');
            }

            try
            {

                // Otherwise the largest existing child id is incremented as a whole number and
                // re-padded to its own width; when VarToInt reads 0103 as 103 the result is 0104.
                // If the increment adds a digit, as 9999 becoming 10000, the width check returns
                // null, and any exception during conversion also returns null.
                string sId = (BaseUtil.VarToInt(data) + 1).ToString().PadLeft(data.Length, '0');
                if (data.Length != sId.Length)
                    return null;
                return sId;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取门店区域父级门店区域
        /// </summary>
        /// <param name="Id">Id</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader GetParentBranchRegion(string Id)
        {
            // The row comes back only when the id length divided by Base_BranchRegion_LevelLength
            // is below Base_BranchRegion_Levels. With level length 2 and 3 levels, 0102 (depth 2)
            // is returned and 010203 (depth 3) is not.
            string strSql = @" select * from BranchRegion where Id=@Id and LEN(Id)/
                    (SELECT Value FROM dbo.SysSetting where id='Base_BranchRegion_LevelLength')
                    <
                    (SELECT Value FROM dbo.SysSetting where id='Base_BranchRegion_Levels')";
            return Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@Id", Id ?? string.Empty) });
        }
    }
}
