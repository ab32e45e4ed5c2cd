/*
 * Adds one to the PrintCount of a single PriceTag sheet and returns whatever Context.Execute
 * reports; a null id is matched as an empty string.
 */
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Purchase;
using PelmeRa.Dal;

namespace PelmeRa.Dal.Purchase
{
    public class PriceTagDao:BaseDao
    {
        public int AddPrintCount(string sheetId)
        {
            string sql = "update PriceTag set PrintCount=PrintCount+1 where Id=@Id ";
            return Context.Execute(sql, new SqlParameter("@Id", sheetId ?? ""));
        }
    }
}
