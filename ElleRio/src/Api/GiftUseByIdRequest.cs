/*
 * Request listing the gift ids to use for one card and one retail sheet.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class GiftUseByIdRequest
    {
        public List<String> GiftList { get; set; }
        public String VipId { get; set; }
        public String RetailSheetId { get; set; }
    }
}
