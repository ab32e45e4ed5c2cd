/*
 * Reads and updates the SysModule table. UpdateSysModuleHiddenFlag binds the flag and each id in a
 * comma-separated list as NVarChar parameters and sets HiddenFlag on those rows. GetSysModule
 * returns the modules ordered by Sort as a DataTable.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
	public class SysModuleDao: BaseDao
	{
		/// <summary>
        /// 修改“隐藏功能”值
		/// </summary>
        /// <param name="HiddenFlag"></param>
		/// <param name="Ids"></param>
		/// <returns></returns>
        public int UpdateSysModuleHiddenFlag(string HiddenFlag, string Ids)
		{
            List<SqlParameter> parameters = new List<SqlParameter>();
            SqlParameter flagParameter = new SqlParameter("@HiddenFlag", SqlDbType.NVarChar);
            // A null HiddenFlag is written as an empty string.
            flagParameter.Value = HiddenFlag ?? string.Empty;
            parameters.Add(flagParameter);
            List<string> idNames = new List<string>();
            // Accepts plain or quoted lists: "01,02" and "'01','02'" both yield @Id0='01' and
            // @Id1='02'. A null Ids still yields one empty id, because splitting an empty string
            // returns one part.
            foreach (string part in (Ids ?? string.Empty).Split(','))
            {
                string id = part.Trim();
                if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
                {
                    // Strips the surrounding quotes and turns doubled quotes back into single
                    // ones.
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                }
                // The name comes from the count so far, which keeps each placeholder unique: @Id0,
                // @Id1, and so on.
                string name = "@Id" + idNames.Count;
                SqlParameter idParameter = new SqlParameter(name, SqlDbType.NVarChar);
                idParameter.Value = id;
                parameters.Add(idParameter);
                idNames.Add(name);
            }
            string sql = string.Format(@"update SysModule set HiddenFlag=@HiddenFlag where Id in ({0})", string.Join(",", idNames.ToArray()));
            return this.Context.Execute(sql, parameters.ToArray());
		}
		
        public System.Data.DataTable GetSysModule()
        {
            // Modules with Id '17' or '19' are left out of the list.
            string sql = string.Format(@"select Id,Name,Sort,HiddenFlag from SysModule where Id not in('17','19') order by Sort");
            return  DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));
        }
    }
}
