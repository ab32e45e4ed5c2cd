/*
 * Batch request in which a list of online retail entities is submitted together with a Key string.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class InsertEvtatixRetailEntityRequest
    {
        /// <summary>
        /// 线上零售流水账
        /// </summary>
        public List<Sheet.EvtatixRetailEntity> List { get; set; }

        public String Key { get; set; }
    }
}
