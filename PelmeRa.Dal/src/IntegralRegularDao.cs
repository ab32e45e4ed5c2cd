/*
 * Upserts one IntegralRegular row by Id: a count query chooses between an update and a positional
 * insert, and whichever statement is chosen runs with the same parameter set.
 */
using PelmeRa.Model;
using LanteTec.Dal;
using System;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
	public class IntegralRegularDao : BaseDao
	{
        /// <summary>
        /// 保存设置的信息
        /// </summary>
        public void SaveSetD(string Id, string Description, double ConsAmt, double AddedIntegral, double ConsAmtLine)
        {
            // Any null or empty Id makes the method return without touching the table.
            if (Id != "" && !string.IsNullOrEmpty(Id))
            {
                string sql = "select count(*) from IntegralRegular where Id=@Id";
                // The count result is converted to double; any value above zero selects the update
                // branch.
                if (Convert.ToDouble(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Id", Id) })) > 0)
                {
                    sql = " update IntegralRegular set Description = @Description,ConsAmt = @ConsAmt,AddedIntegral = @AddedIntegral,ConsAmtLine = @ConsAmtLine where Id=@Id";
                }
                else
                {
                    // The insert lists no columns, so the table's columns must be in the order Id,
                    // Description, ConsAmt, AddedIntegral, ConsAmtLine.
                    sql = " insert into IntegralRegular values(@Id,@Description,@ConsAmt,@AddedIntegral,@ConsAmtLine)";
                }
                // The three doubles are bound as their ToString text, e.g. 12.5 becomes "12.5",
                // and the server converts them to the column types.
                Context.Execute(sql, new SqlParameter[]
                {
                    new SqlParameter("@Id", Id),
                    new SqlParameter("@Description", Description ?? ""),
                    new SqlParameter("@ConsAmt", ConsAmt.ToString()),
                    new SqlParameter("@AddedIntegral", AddedIntegral.ToString()),
                    new SqlParameter("@ConsAmtLine", ConsAmtLine.ToString())
                });
            }
        }
	}
}
