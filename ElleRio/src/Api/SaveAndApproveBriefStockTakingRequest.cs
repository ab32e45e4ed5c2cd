/*
 * Pairs a brief stocktaking sheet header with its detail lines for one save-and-approve call.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    /// <summary>
    /// 保存并审核简易盘点单
    /// </summary>
    public class SaveAndApproveBriefStockTakingRequest
    {
        public BriefStockTaking BriefStockTaking { get; set; }
        public List<SheetDetail> ItemAndItemQty { get; set; }

    }
}
