/*
 * Mirrors each dt column named "e_" plus a suffix as a "c_" column of tableRef, whose first row
 * gets EncodeKey of the suffix and a customer name; the returned label carries reportId.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;

namespace PelmeRa.Web.CustomReportBusiness
{
    public class Sm_Query_SalesOrder_Branch : ICustomReport
    {

        public object GetDataAfter(string reportId, System.Data.DataTable dt, System.Data.DataTable tableRef)
        {
            if (tableRef.Rows.Count >0)
            {
                var keys = new List<KeyValuePair<string, string>>();
                foreach (System.Data.DataColumn dc in dt.Columns)
                {
                    var val = dc.ColumnName.Substring(2);
                    if (dc.ColumnName.StartsWith("e_") && dc.ColumnName.Trim().Length>2)
                    {
                        tableRef.Columns.Add("c_" + val);
                        // Each suffix is loaded as a customer and encoded with its Name; e.g.
                        // e_C01 gives c_C01 = EncodeKey("C01", name of customer C01).
                        tableRef.Rows[0]["c_" + val] = BaseUtil.EncodeKey(val, CustomerBiz.Proxy.Load(val).Name);
                    }
                }
            }
            return "报表ID = " + reportId;
        }
    }
}
