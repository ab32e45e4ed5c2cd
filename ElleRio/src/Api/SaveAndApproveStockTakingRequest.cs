/*
 * Pairs a stocktaking header with its detail lines for save and approve.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    /// <summary>
    /// 保存&审核盘点单
    /// </summary>
    public class SaveAndApproveStockTakingRequest
    {
        public StockTaking StockTaking { get; set; }
        public List<SheetDetail> ItemAndItemQty { get; set; }

    }
}
