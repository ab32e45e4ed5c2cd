/*
 * Carries named parameter values for a custom report query in one dictionary.
 */
using System;
using System.Collections.Generic;

namespace PelmeRa.Model.Report
{
    /// <summary>
    /// 查询自定义报表参数
    /// </summary>
    public class QueryCustomReportParams
    {
        public QueryCustomReportParams()
        {
            // DictParams starts non-null, but the public setter can still replace it, even with
            // null.
            DictParams = new Dictionary<string, object>();
        }

        /// <summary>
        /// 参数字典
        /// </summary>
        public Dictionary<string, Object> DictParams { get; set; }

    }
}
