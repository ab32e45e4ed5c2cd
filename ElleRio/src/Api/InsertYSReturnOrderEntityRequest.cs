/*
 * Batch request holding a list of YSReturnOrderEntity records plus a Key string, shaped like
 * InsertYSOrderEntityRequest.
 */
using ElleRio.Sheet;
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    /// <summary>
    /// 预售单退货请求
    /// </summary>
    public class InsertYSReturnOrderEntityRequest
    {
        public List<YSReturnOrderEntity> List { get; set; }

        public String Key { get; set; }

    }
}
