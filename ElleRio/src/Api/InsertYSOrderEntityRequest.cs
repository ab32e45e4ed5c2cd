/*
 * Batch request holding a list of YSOrderEntity records plus a Key string.
 */
using ElleRio.Sheet;
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class InsertYSOrderEntityRequest
    {
        public List<YSOrderEntity> List { get; set; }

        public String Key { get; set; }
    }
}
