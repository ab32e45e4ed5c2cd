/*
 * Carries a receiving note, its sheet detail lines and a string purchase price flag in one
 * request.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class SaveAndApproveSupplierDeliveryReceivingRequest
    {
        public ReceivingNote ReceivingNote { get; set; }
        public List<SheetDetail> SheetDetailList { get; set; }
        public string PurchasePriceFlag { get; set; }
    }
}
