/*
 * Pages through category ids and generates the next id among siblings at a given level and parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    /// <summary>
    /// 商品分类数据层
    /// </summary>
    public class ItemClsDao : BaseDao
    {
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="info">映射到前台的表情信息</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldValue">字段值</param>
        /// <returns></returns>
        public object[] List(IPagerInfo info, string fieldName, string fieldValue)
        {
            string strSql = "select id from ItemCls where 1=1 ";
            SqlUtil.AndQDoubleLike(ref strSql, fieldName, fieldValue);
            strSql += " order by id ";
            AutoPagerByTop pager = new AutoPagerByTop(this.Context);
            SqlTable table = new SqlTable(strSql, null, "id");
            return Context.GetArray(pager.Convert(table, info));
        }

        /// <summary>
        /// 新增时得到自动增编号
        /// </summary>
        /// <returns></returns>
        public string GetNewId(string level, string pid)
        {
            // Descending string order picks the highest sibling id; because siblings share one
            // length, this equals the numeric maximum.
            string sql = "select top 1 id from ItemCls where Level = @Level and ParentId = @ParentId order by Id DESC";
            object id = this.Context.GetScalar(sql, new SqlParameter[] {
                new SqlParameter("@Level", level ?? ""),
                new SqlParameter("@ParentId", pid ?? "")
            });

            // Convert.ToString(null) is "", so no sibling gives the parent id plus "01"; e.g. "03"
            // → "0301". Otherwise the top id is incremented and padded back to its width: "0309" →
            // 310 → "0310".
            if (Convert.ToString(id) == "" || id == null)
            {
                return pid + "01";
            }
            else
            {
                //原始Id的位数
                int len = id.ToString().Trim().Length;
                //获得最大值
                id = Convert.ToString(Convert.ToInt32(id) + 1).PadLeft(len, '0');
            }
            return Convert.ToString(id);
        }
    }
}
