/*
 * Returns one pretaking sheet's item ids as a single semicolon-separated string, concatenated in
 * SQL Server with FOR XML PATH.
 */
using System.Data.SqlClient;
using ZalvoRa.Core;
using LanteTec.Dal;

namespace PelmeRa.Dal
{
    public class StockPretakingEntryDao : BaseDao
    {
        public string GetPreTakingDetailItemIds(string PreTakingId)
        {
            // STUFF removes the leading ';'. Example: items A and B give ";A;B", which becomes
            // "A;B".
            string strSQL = "SELECT STUFF((SELECT ';' + ItemId FROM StockPretakingEntry WHERE SheetId=@SheetId FOR XML PATH('')),1,1,'') ";

            return Context.GetScalar(strSQL, new SqlParameter[] { new SqlParameter("@SheetId", PreTakingId ?? "") }).ToString();
        }
         
    }
}
