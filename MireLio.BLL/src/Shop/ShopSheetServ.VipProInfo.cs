/*
 * Writes several VipProInfo columns for one member in a single UPDATE built from a column-to-value
 * dictionary, bracket-quoting column names and doubling single quotes in values.
 */
using System;
using System.Collections.Generic;
using Quanerel.Core;
using ElleRio.Sheet;
using ElleRio;
namespace MireLio.BLL.Shop
{
    public partial class ShopSheetServ : BaseServ
    {

        #region 保存会员卡资料的相关CRM实体类信息
        /// <summary>
        /// 保存会员卡资料的相关CRM实体类信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public static bool saveVipProEntityInfo(Dictionary<string, string> data, string VipId)
        {
            bool bReturn = false;
            try
            {
                // Null or empty data counts as success without touching the database.
                if (data != null&&data.Count>0)
                {
                    string sql = "  Update VipProInfo set ";
                    foreach (KeyValuePair<string, string> pair in data)
                    {
                        sql = sql + QuoteVipProColumnName(pair.Key) + " = '" + (pair.Value ?? "").Replace("'", "''") + "',";
                    }
                    // Drops the comma after the last pair, e.g. Note = it's with VipId V1 gives
                    // Update VipProInfo set [Note] = 'it''s' where VipId ='V1'.
                    sql = sql.Substring(0, sql.Length - 1);
                    sql = sql + " where VipId ='" + (VipId ?? "").Replace("'", "''") + "'";
                    BaseServ.Db.Exec(sql, 30);
                    bReturn = true;
                }
                else {
                    bReturn = true;
                }
            }
            catch {
                // Any failure turns into false; true means Exec returned, whether or not a row
                // matched.
                bReturn = false;
            }
            return bReturn;
        }

        private static string QuoteVipProColumnName(string name)
        {
            // Doubles each closing bracket, e.g. a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }
        #endregion
    }
}
