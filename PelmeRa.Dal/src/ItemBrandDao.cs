/*
 * Reads and deletes product brands, a flat list with no parents. The methods list brand ids, check
 * a brand against promotion lines, build a one-level tree for lazy loading and look brands up by a
 * list of ids. The id list is split into one SQL parameter per entry before it reaches the query.
 */
using System.Collections.Generic;
using System.Linq;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class ItemBrandDao:BaseDao
    {
        /// <summary>
        /// 获取所有品牌Ids
        /// </summary>
        /// <returns>IDataReader对象</returns>
        public IDataReader GetAllItemBrandIds()
        {
            string sql = @"select Id from ItemBrand";
            return Context.GetRecordReader(sql, null);
        }

        /// <summary>
        /// 删除品牌
        /// </summary>
        /// <param name="key">品牌ID</param>
        public void Delete(string key)
        {
            Context.Execute("delete from ItemBrand where Id=" + SqlUtil.GetSQLValue(key));
        }
        /// <summary>
        /// 用于判断此单id是否存在此事件和品牌
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="brandid">品牌ID</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader GetItemBrandIdByPrId(string id, string brandid)
        {
            // Returns a row only when the brand is on a line of the promotion sheet whose
            // EffectFlag is '1'.
            string sql = "select BrandId from PromotionEntry where SheetId=@SheetId and BrandId=@BrandId and EffectFlag='1' ";
            return Context.GetRecordReader(sql, new SqlParameter[] {
                new SqlParameter("@SheetId", id ?? string.Empty),
                new SqlParameter("@BrandId", brandid ?? string.Empty) });
        }
        #region 异步加载支持方法
        /// <summary>
        /// 品牌异步加载一级菜单
        /// </summary>
        /// <param name="where">where条件</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader ListForTreeAsyn(string where = "")
        {
            // Every brand is a root with ParentId '' and count 0, so the tree shows no children to
            // expand. where is appended after "where 1=1" and must therefore start with " and".
            string sql = string.Format(@" select
                            Id,
                            '['+rtrim(Id)+']'+Name as Name,                  
                            '' as ParentId,
                            0 as count from itemBrand where 1=1");

            if (!BaseUtil.IsEmpty(where)) sql += where;
            return Context.GetRecordReader(sql);
        }

        #endregion


        /// <summary>
        /// 根据Ids获取品牌
        /// </summary>
        /// <param name="Ids">(品牌)品牌Ids</param>
        /// <returns>IDataReader对象</returns>
        public IDataReader GetItemBrandByIds(string Ids)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // A null or empty Ids leaves the list as NULL, which matches no row, so the reader
            // comes back empty.
            string inList = "NULL";
            if (!string.IsNullOrEmpty(Ids))
            {
                inList = BuildInList(Ids, parameters);
            }
            string sql = string.Format(@"SELECT Id,Name from ItemBrand where Id in ({0})  ",inList);
            return Context.GetRecordReader(sql, parameters.ToArray());
        }

        private static string BuildInList(string ids, List<SqlParameter> parameters)
        {
            List<string> names = new List<string>();
            foreach (string id in ids.Split(','))
            {
                string name = "@Id" + parameters.Count;
                parameters.Add(new SqlParameter(name, id.Trim().Trim('\'')));
                names.Add(name);
            }
            return string.Join(",", names.ToArray());
        }
    }
}
