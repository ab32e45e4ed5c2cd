/*
 * Pairs an enquiry request with its sheet detail lines in one request.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class ValiteItemMaxEnquiryQtyRequest
    {
        public EnquiryRequest EnquiryRequest { get; set; }
        public List<SheetDetail> SheetDetailList { get; set; }
    }
}
