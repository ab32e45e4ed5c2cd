/*
 * Pairs a clear-out stocktaking header with its detail lines for save and approve.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class SaveAndApproveClearOutStockTakingRequest
    {
        public ClearOutStockTaking ClearOutStockTaking { get; set; }

        public List<SheetDetail> ItemAndItemQty { get; set; }
    }
}
