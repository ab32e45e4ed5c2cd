/*
 * Hands out free six-digit key point ids and manages key point rows per visit theme: it deletes
 * all points of a theme and inserts one point at a time.
 */
#region Using

using System.Data;
using System.Data.SqlClient;
using System.Text;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion

namespace PelmeRa.Dal.Vip
{
    /// <summary>
    /// VipVisitKeyPoint 的摘要说明。
    /// </summary>
    public class VipVisitKeyPointDao : BaseDao
    {
        #region 扩展接口

        public string GetNewId(int Num = 1)
        {
            string newId = string.Empty;
            // Numbers the rows of a syscolumns cross join into candidate codes, capped at 999999
            // rows, and takes up to Num codes that no VipVisitKeyPoint Id already uses. Padding by
            // range keeps every code six digits long: 7 gives '000007' and 123 gives '000123'. The
            // cross join only supplies enough rows; its columns are not used.
            string strSql = string.Format(@" select top {0} t.code from 
                                  (select top 999999 code=case when ROW_NUMBER() over( order by a.id)<10 
                                                             then '00000' + CONVERT(varchar(20),ROW_NUMBER() over( order by a.id)) 
                                                             when ROW_NUMBER() over( order by a.id)<100 
                                                             then '0000' + CONVERT(varchar(20),ROW_NUMBER() over( order by a.id))
                                                             when ROW_NUMBER() over( order by a.id)<1000 
                                                             then '000' + CONVERT(varchar(20),ROW_NUMBER() over( order by a.id))
                                                             when ROW_NUMBER() over( order by a.id)<10000 
                                                             then '00' + CONVERT(varchar(20),ROW_NUMBER() over( order by a.id))
                                                             when ROW_NUMBER() over( order by a.id)<100000 
                                                             then '0' + CONVERT(varchar(20),ROW_NUMBER() over( order by a.id))
                                                             else CONVERT(varchar(20),ROW_NUMBER() over( order by a.id)) end
                                                        from syscolumns a,syscolumns b) t
                                                       where not exists
                                                             (select * from VipVisitKeyPoint where code=Id) ", Num);
            DataTable dt = new DataTable();
            dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(strSql));
            // Each code is followed by a ';', so Num 2 might give '000003;000005;'. When no code
            // is free, the result is an empty string.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    newId = newId + dt.Rows[i][0].ToString() + ";";
                }
            }
            return newId;
        }



        /// <summary>
        /// 删除明细接口，方法重载。
        /// </summary>
        /// <param name="ThemeId"></param>
        public void DeleteRow(string ThemeId)
        {
            StringBuilder sb = new StringBuilder();
            // Removes every key point of the theme in one statement.
            sb.Append(" delete from VipVisitKeyPoint where VisitThemeId = @ThemeId;");
            SqlParameter[] parms = { new SqlParameter("@ThemeId", ThemeId ?? string.Empty) };
            Context.Execute(sb.ToString(), parms);
        }

        public void InsertRow(string Id, string Name,string ThemeId)
        {
            string sql = "";
            // Inserts one key point under ThemeId with the Id as supplied; null arguments become
            // empty strings.
            sql = @" insert into VipVisitKeyPoint(Id,Name,VisitThemeId)
                                                           values(@Id,@Name,@ThemeId)";
            SqlParameter[] parms = { new SqlParameter("@Id", Id ?? string.Empty),
                                     new SqlParameter("@Name", Name ?? string.Empty),
                                     new SqlParameter("@ThemeId", ThemeId ?? string.Empty) };
            Context.Execute(sql, parms);
        }
        #endregion
    }
}
