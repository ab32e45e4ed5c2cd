/*
 * Pairs a returning header with its sheet detail lines in one request.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class SaveAndApproveSupplierDeliveryReturningRequest
    {
        public Returning Returning { get; set; }
        public List<SheetDetail> SheetDetailList { get; set; }
    }
}
