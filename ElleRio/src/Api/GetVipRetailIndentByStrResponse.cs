/*
 * Response pairing a DataTable of results with the card id they concern.
 */
using System;

namespace ElleRio.Api
{
    public class GetVipRetailIndentByStrResponse
    {
        public System.Data.DataTable Data { get; set; }
        public String VipId { get; set; }

    }
}
