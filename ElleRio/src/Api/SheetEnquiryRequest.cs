/*
 * Describes a sheet enquiry by source and destination branch, sheet type and its sheet detail
 * lines.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public   class SheetEnquiryRequest
    {
        public string BranchId { get; set; }
        public string DestBranchId { get; set; }
        public List<SheetDetail> SheetDetailList { get; set; }
        public string SheetType { get; set; }
    }
}
