/*
 * Reads the stock adjustment reasons from the base database: the OptionId and OptionName rows of
 * DictTable whose DictType is StockAdjustReason. The constructor prepares the base connection
 * string before any query runs.
 */
using System.Data;

namespace MiraRen
{
    /// <summary>
    /// 调整库存
    /// </summary>
    public class StockAdjustDAO : SQLiteHelper
    {
        public StockAdjustDAO()
        {
            CreateConnectionString_Base();
        }

        public DataTable GetStockReason()
        {
            string Sql = @" select OptionId,OptionName 
                              from DictTable 
                             where DictType='StockAdjustReason' ";
            return SQLiteHelper.ExecuteDataTable_Base(Sql, null);
        }
    }
}
