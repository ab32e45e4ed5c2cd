/*
 * Request with operator and branch ids, a list of bulk stocktaking entries, and OperDate as a
 * DateTime.
 */
using System;
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class GetBulkItemStocktInfoRequest
    {
        public string OperId { get; set; }
        public string BranchId { get; set; }
        public List<BulkItemStocktakingEntryEntity> BulkItems { get; set; }

        public DateTime OperDate { get; set; }
    }
}
