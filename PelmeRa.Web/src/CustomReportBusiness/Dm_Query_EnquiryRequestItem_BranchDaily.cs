/*
 * For each dt column whose name starts with "e_" in any letter case and is longer than two
 * characters, adds a "c_" column to tableRef and sets it in the first row to EncodeKey of the
 * suffix and that branch's name; returns a label carrying reportId.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;

namespace PelmeRa.Web.CustomReportBusiness
{
    public class Dm_Query_EnquiryRequestItem_BranchDaily : ICustomReport
    {
        public object GetDataAfter(string reportId, System.Data.DataTable dt, System.Data.DataTable tableRef)
        {
            if (tableRef.Rows.Count >0)
            {
                var keys = new List<KeyValuePair<string, string>>();
                foreach (System.Data.DataColumn dc in dt.Columns)
                {
                    var val = dc.ColumnName.Substring(2);
                    if (dc.ColumnName.ToLower().StartsWith("e_") && dc.ColumnName.Trim().Length>2)
                    {
                        // The new column name is lower-cased, but the lookup keeps the suffix as
                        // written: E_A01 gives column c_a01, filled from EncodeKey("A01", name of
                        // branch A01).
                        tableRef.Columns.Add("c_" + val.ToLower());
                        tableRef.Rows[0]["c_" + val.ToLower()] = BaseUtil.EncodeKey(val, BranchBiz.Proxy.GetBranchName(val));
                    }
                }
            }
            return "报表ID = " + reportId;
        }
    }
}
