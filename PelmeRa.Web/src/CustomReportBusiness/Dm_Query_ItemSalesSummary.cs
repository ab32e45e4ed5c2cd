/*
 * Mirrors each dt column named "e_" plus a suffix as a "c_" column of tableRef, whose first row
 * gets EncodeKey of the suffix and that branch's name; the returned label carries reportId.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;

namespace PelmeRa.Web.CustomReportBusiness
{
    public class Dm_Query_ItemSalesSummary : ICustomReport
    {
        public object GetDataAfter(string reportId, System.Data.DataTable dt, System.Data.DataTable tableRef)
        {
            if (tableRef.Rows.Count >0)
            {
                var keys = new List<KeyValuePair<string, string>>();
                foreach (System.Data.DataColumn dc in dt.Columns)
                {
                    var val = dc.ColumnName.Substring(2);
                    // The prefix test is case-sensitive: e_01 yields c_01, while E_01 is passed
                    // over.
                    if (dc.ColumnName.StartsWith("e_") && dc.ColumnName.Trim().Length>2)
                    {
                        tableRef.Columns.Add("c_"+ val);
                        tableRef.Rows[0]["c_" + val] = BaseUtil.EncodeKey(val, BranchBiz.Proxy.GetBranchName(val));
                    }
                }
            }
            return "报表ID = " + reportId;
        }
    }
}
