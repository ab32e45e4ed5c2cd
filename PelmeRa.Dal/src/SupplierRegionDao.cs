/*
 * Manages supplier regions, a tree in which a child's Id is its parent's Id followed by a
 * fixed-length segment. GetMaxId produces the next child Id under a parent. ListForTree lists
 * regions with their child counts. The two single-region lookups return a row only when the region
 * can still take children or is a leaf.
 */
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using LanteTec.Dal;
namespace PelmeRa.Dal
{
    public class SupplierRegionDao:BaseDao
    {
        public void Delete(string key)
        {
            Context.Execute("delete from SupplierRegion where Id=" + SqlUtil.GetSQLValue(key));
        }

        public IDataReader ListForTree(string @where = "")
        {
            // where is appended verbatim after 1=1, so it must begin with and. Regions with no
            // children get a null count from the left join.
            string strSQL = @"    select
                            a.Id,
                            a.Name,                     
                            isnull(a.ParentId,'')as ParentId,
                            b.count from SupplierRegion a left join
                            (select isnull(ParentId,'') as ParentId,count(ParentId) as count from SupplierRegion  group by ParentId) b
                            on a.Id=b.ParentId where 1=1 "+where;

            return Context.GetRecordReader(strSQL);

        }

        /// <summary>
        /// 获得某个父节点的最大编号
        /// </summary>
        /// <param name="ParentRegionNo">父节点编号</param>
        /// <param name="levelLength"></param>
        /// <returns></returns>
        public string GetMaxId(string ParentRegionNo, int levelLength)
        {
            // With no child yet, parent 01 and levelLength 2 give 0101. Otherwise the result is
            // the highest child plus one, padded to the same length: 0105 gives 0106.
            string strSQL = @" select Max(Id) 
                                            from SupplierRegion
                                           where ParentId=@ParentId 
                                       ";
            string MaxId = BaseUtil.VarToStr(Context.GetScalar(strSQL, new SqlParameter[] { new SqlParameter("@ParentId", ParentRegionNo ?? "") }));
            //找到，返回下一个Id，没有找到，返回此ParentId的第一个子Id
            if (string.IsNullOrEmpty(MaxId))
            {
                string r = "1";
              return ParentRegionNo + r.PadLeft(levelLength, '0');
           }
            else
            {
                try
                {
                    //自增加编号
                    string nextId = (BaseUtil.VarToInt(MaxId) + 1).ToString().PadLeft(MaxId.Length, '0');
                    // When the number gains a digit, as 99 becoming 100, the lengths differ and
                    // null is returned. Any exception during the increment also returns null.
                    if (MaxId.Length != nextId.Length)
                    {
                        return null;
                    }
                    return nextId;
                }
                catch
                {
                    return null;
                }

            }
        }

        /// <summary>
        /// 得到父节点的信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public IDataReader GetParentSupplierRegion(string Id)
        {
            // Returns the region only while its depth, LEN(Id) divided by the level-length
            // setting, is below the levels setting. Example: with length 2 and 3 levels, 0102 has
            // depth 2 and is returned, while 010203 has depth 3 and is not.
            string strSQL = @" select * from SupplierRegion where Id=@Id and LEN(Id)/
                    (SELECT Value FROM dbo.SysSetting where id='Purchase_SupplierRegion_LevelLength')
                    <
                    (SELECT Value FROM dbo.SysSetting where id='Purchase_SupplierRegion_Levels')";
            return Context.GetRecordReader(strSQL, new SqlParameter[] { new SqlParameter("@Id", Id ?? "") });

        }


        public IDataReader GetFinalSupplierRegion(string id)
        {
            // Returns the region only when no region names it as parent, that is, when it is a
            // leaf.
            string strSQL = "select * from SupplierRegion where Id=@id and Id not in (select ParentId from SupplierRegion)";
            SqlParameter para = new SqlParameter("@id", id);
            return Context.GetRecordReader(strSQL, new SqlParameter[1] { para });
            
        }

    }



}
