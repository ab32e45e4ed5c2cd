/*
 * Pairs a delivery return header, typed DeliveryReturnRequest, with its sheet detail lines.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    /// <summary>
    /// 保存&审核配送退回请求参数
    /// </summary>
    public class SaveAndApproveDeliveryReBackRequest
    {
        public DeliveryReturnRequest DeliveryReturnRequest { get; set; }

        public List<SheetDetail> SheetDetailList { get; set; }
    }
}
