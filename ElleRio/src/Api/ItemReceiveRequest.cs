/*
 * Receive request for a branch and POS storage, made by an operator; Dic maps string keys to
 * double values, one value per key.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class ItemReceiveRequest
    {
        public String BranchId { get; set; }
        public String POSStorageId { get; set; }
        public String OperId { get; set; }
        public Dictionary<String, double> Dic { get; set; }
    }
}
