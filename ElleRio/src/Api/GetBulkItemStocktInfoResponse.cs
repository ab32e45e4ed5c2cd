/*
 * Response returning the bulk stocktaking entries in List, alongside a list of message strings.
 */
using System.Collections.Generic;
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class GetBulkItemStocktInfoResponse
    {
        public List<BulkItemStocktakingEntryEntity> List { get; set; }
        public List<string> Message { get; set; }
    }
}
