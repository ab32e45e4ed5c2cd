/*
 * Looks up one value in the SysSetting table by its Id, after doubling any single quotes in the
 * Id.
 */
using System;
using Quanerel.Core;

namespace MireLio.BLL.Sys
{
    public class SysSettingServ : BaseServ
    {
        /// <summary>
        /// 根据ID获取系统配置的值。
        /// </summary>
        /// <param name="id">配置项ID号。</param>
        /// <returns>配置项的值。如果没有指定ID号对应的设置，返回null。</returns>
        public static string GetValueById(string id)
        {
            string sql = string.Format("SELECT Value FROM SysSetting WHERE Id = '{0}'", EscapeSql(id));
            System.Data.DataRow dr = Db.GetRow(sql);
            if (dr == null)
            {
                return null;
            }

            // Null comes back only when no row matches. A Value that is DBNull becomes an empty
            // string through ToString.
            return dr["Value"].ToString();
        }

        private static string EscapeSql(object value)
        {
            // Convert.ToString turns null into an empty string, and each ' becomes '', so a'b is
            // embedded as 'a''b'.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
