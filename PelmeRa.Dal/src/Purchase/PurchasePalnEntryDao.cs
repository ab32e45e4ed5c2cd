/*
 * Removes every PurchasePalnEntry row of one plan sheet; a null sheet id is sent as an empty
 * string.
 */
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
namespace PelmeRa.Dal.Purchase
{
    public class PurchasePalnEntryDao : BaseDao
    {

        public void DeleteEntry(string sheetId)
        {
            string sql = "delete PurchasePalnEntry where SheetId=@SheetId  ";
            Context.Execute(sql, new SqlParameter("@SheetId", sheetId ?? ""));
        }
    }
}
