/*
 * Pairs a StockAdjust header from ElleRio.Stock with its sheet detail lines.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class SaveAndApproveStockAdjustRequest
    {
        public ElleRio.Stock.StockAdjust StockAdjust { get; set; }

        public List<SheetDetail> SheetDetailList { get; set; }
    }
}
