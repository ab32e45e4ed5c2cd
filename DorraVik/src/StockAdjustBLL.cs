/*
 * Returns the stock-adjustment reason table from StockAdjustDAO unchanged.
 */
using System.Data;
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class StockAdjustBLL
    {
        /// <summary>
        /// 获取库存调整原因
        /// </summary>
        /// <returns></returns>
        public DataTable GetStockReason()
        {
            StockAdjustDAO dao = new StockAdjustDAO();
            return dao.GetStockReason();
        }
    }
}
