/*
 * Reads the item id and use counter of every RechargeSchemeEntry row for one scheme sheet, sending
 * a null id as an empty string.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Dal.Vip
{
    public class RechargeSchemeEntryDao : BaseDao
    {
        public IDataReader selectRechargeItem(string Id)
        {
            string sql = "select ItemId,UseCounter from  RechargeSchemeEntry where SheetId=@SheetId";
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@SheetId", Id ?? string.Empty) });
        }
    }
}
