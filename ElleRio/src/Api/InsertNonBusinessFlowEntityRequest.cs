/*
 * Batch request holding a list of non-business flow entities plus a Key string.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class InsertNonBusinessFlowEntityRequest
    {
        public List<NonBusinessFlowEntity> List { get; set; }
        public String Key { get; set; }
    }
}
