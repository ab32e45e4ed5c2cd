/*
 * Wraps a list of any item type together with an integer MaxFlowId.
 */
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class SyncListResponse<T>
    {
        public List<T> List { get; set; }

        public int MaxFlowId { get; set; }

    }
}
