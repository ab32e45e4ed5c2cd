/*
 * Pairs a DeliveryReturning header with its sheet detail lines in one request.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    /// <summary>
    /// 保存&审核配送发货请求参数
    /// </summary>
    public class SaveAndApproveDeliveryReturningRequest
    {
        public DeliveryReturning DeliveryReturning { get; set; }

        public List<SheetDetail> SheetDetailList { get; set; }

    }
}
