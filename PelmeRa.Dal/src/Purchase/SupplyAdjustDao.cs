/*
 * Adds one to a SupplyAdjust sheet's PrintCount and returns Context.Execute's result; a null id is
 * matched as an empty string.
 */
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Purchase
{
    public class SupplyAdjustDao : BaseDao
    {
        public int AddPrintCount(string sheetId)
        {
            string sql = "update SupplyAdjust set PrintCount=PrintCount+1 where Id=@Id ";
            return Context.Execute(sql, new SqlParameter("@Id", sheetId ?? ""));
        }
    }
}
