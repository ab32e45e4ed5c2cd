/*
 * Two data calls for bulk item stocktaking: one raises a sheet's print counter in place, the other
 * lists the other entries of bulk items that contain any of a given set of items.
 */
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
namespace PelmeRa.Dal.StockManage
{
    /// <summary>
    /// 商品盘点单数据接口
    /// </summary>
    public class BulkItemStocktakingDao : BaseDao
    {
        /// <summary>
        /// 增加打印次数
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public int AddPrintCount(string sheetId)
        { 
            // The counter is raised by the UPDATE itself, so no read is needed first; a null
            // sheetId is sent as an empty string.
            string sql = "update BulkItemStocktaking set PrintCount=PrintCount+1 where Id=@SheetId ";
            SqlParameter[] parms = { new SqlParameter("@SheetId", sheetId ?? string.Empty) };
            return Context.Execute(sql, parms);
        }
        /// <summary>
        /// 返回明细ID不存在与单据中的明细ID
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public IDataReader GetNoBulkItemStocktaking(string ids)
        {
            // The same ids text fills both {0} slots: the inner list picks bulk items holding at
            // least one given item, and the outer filter keeps only their entries that are not in
            // that list. Example: ids names items A and B, bulk item K holds A and C, so the row
            // (K, C) comes back.
            string sql = string.Format(@"
                SELECT BulkItemId, ItemId FROM BulkItemEntry 
                    WHERE BulkItemId IN( SELECT BulkItemId FROM BulkItemEntry WHERE ItemId IN ({0})) 
                    AND ItemId  NOT IN ({0})", ids);
            return Context.GetRecordReader(sql);
        }
    }
}
