/*
 * Reads one software authorization record from dbo.SysSoftWareAuth by Name and maps its columns
 * onto a SysSoftWareAuth object.
 */
using Quanerel.Core;
using ElleRio.Sys;
using System;
using System.Data;
using System.Linq;

namespace MireLio.BLL.Sys
{
    public class SysSoftWareAuthServ : BaseServ
    {
        /// <summary>
        /// 获取授权信息
        /// </summary>
        /// <param name="name">软件授权名</param>
        /// <returns></returns>
        public static SysSoftWareAuth GetSysSoftWareAuth(string name)
        {
            // Null and empty names are both rejected up front with ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Quotes in the name are doubled, so a'b is queried as 'a''b'.
            string sql =
                string.Format("select Name,ShortName,Value,EncryKey,EncryIndex from dbo.SysSoftWareAuth WHERE Name = '{0}'", name.Replace("'", "''"));
            DataRow row = Db.GetRow(sql);
            if (row == null)
            {
                return null;
            }

            // Text columns that hold DBNull become empty strings, while a DBNull EncryIndex makes
            // Convert.ToInt32 throw.
            return new SysSoftWareAuth
            {
                Name = row["Name"].ToString(),
                ShortName = row["ShortName"].ToString(),
                Value = row["Value"].ToString(),
                EncryKey = row["EncryKey"].ToString(),
                EncryIndex = Convert.ToInt32(row["EncryIndex"])
            };
        }
    }
}
