/*
 * Pairs a sales ticket header with its sheet detail lines.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    /// <summary>
    /// 零售订单-暂时不用
    /// </summary>
    public class SaveAndApproveSalesTicketRequest
    {
        public SalesTicket SalesTicket { get; set; }
        public List<SheetDetail> SheetDetailList { get; set; }
    }
}
