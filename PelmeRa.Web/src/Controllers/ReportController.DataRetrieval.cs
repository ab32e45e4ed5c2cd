/*
 * Serves report data over HTTP POST. Pages of report rows come from ReportDataUtil, drawing on
 * either a shared or a per-user cache. Drill-down requests reread a table stored earlier in the
 * session under the report id and filter it to the rows of one group, using the view's group
 * configuration. Report view definitions arrive as JSON and are inserted or updated depending on
 * their Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using PelmeRa.Web.Controllers.Page;
using GalvaVio.Web.DataAdapters;
using PelmeRa.Model;
using System.Data;
using GalvaVio.Web;
using PelmeRa.Web.Global;
using PelmeRa.Bll.NewReport;

namespace PelmeRa.Web.Controllers
{
    /// <summary>处理报表的展示</summary>
    public partial class ReportController : BasePageController
    {
        protected DataTable DoGetData(ReportPagerInfo pagerInfo, string sysReportId)
        {
            try
            {
                // When the request parameters cannot be built, no query is run and the caller gets
                // null; any exception in this method also ends in null.
                Dictionary<string, object> param2 = GetParams(param);
                if (param2 == null)
                    return null;

                DataTable dt = null;
                // The configured shared cache table is used unless CacheMode is "1".
                string cacheTable = CacheTable;
                if (CacheMode == "1")
                {
                    cacheTable = null;//表示使用个人的方式去获取缓存
                }

                dt = ReportDataUtil.GetReportData(sysReportId, pagerInfo, GetFullFilter(param), param2, cacheTable, out dt);
                return dt;
            }
            catch { }
            return null;
        }


        private void SortDataSource(ref DataTable dataSource)
        {
        }

        private DataTable SortTable(DataTable dt, ReportViewConfig config)
        {
            //按照默认的排序做
            if (!string.IsNullOrEmpty(config.OrderBys))
            {
                // OrderBys holds semicolon-separated column=direction pairs; empty segments are
                // dropped.
                string[] ss = config.OrderBys.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (ss.Length > 0)
                {
                    string sortStr = null;
                    foreach (var sort in ss)
                    {
                        string s = Common.GetFirstWord(sort, '=');
                        string k = Common.GetLastWord(sort, '=');
                        // A pair is skipped when either side is empty or its column is missing
                        // from the table, so "Amount=DESC;Missing=asc" sorts only by Amount, as
                        // "Amount desc".
                        if (!string.IsNullOrEmpty(s) && !string.IsNullOrEmpty(k) && dt.Columns.Contains(s))
                        {
                            sortStr = Common.Link(sortStr, ",", s + " " + k.ToLower());
                        }
                    }
                    dt.DefaultView.Sort = sortStr;
                    // ToTable copies the rows in view order, so the returned table is sorted while
                    // the input table's row order is left alone.
                    dt = dt.DefaultView.ToTable();
                }
            }
            return dt;
        }


        /// <summary>根据报表的统计列进行不同维度的统计</summary>
        [HttpPost]
        public DataTable GetReportChildren(dynamic obj)
        {
            string sysReportId = obj.SysReportId.Value;

            // Reads the table stored in the session under this report id, so a request for an id
            // with nothing stored has no data to filter.
            DataTable dtSource = ExtSessions.SessionExt(this).Get<DataTable>(sysReportId);

            // Lowercasing the column names lets group names from the view config be looked up
            // regardless of case.
            dtSource = ZalvoRa.Core.DataTableUtil.ColumnNameConvertToLower(dtSource);
            if (dtSource.Rows.Count == 0)
                return null;

            int viewId = Convert.ToInt32(obj.viewId.Value);
            ReportViewConfig config = ReportDataUtil.GetViewConfig(viewId);
            var subCols = ReportDataUtil.GetViewSubCols(viewId);


            DataTable rdt = dtSource;

            try
            {
                string[] groups = config.Groups.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries); //分组列
                string info = obj.row.key;
                info = System.Web.HttpUtility.UrlDecode(info);
                string[] keys;
                // "NULLNULLNULL" marks a missing value. A whole-key marker yields an all-null
                // array, and each null entry below becomes an empty string.
                if (info == null || info == "NULLNULLNULL")
                    keys = new string[groups.Count()];
                else
                    keys = info.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                // keys[i] is matched against the i-th group column, so the key parts must follow
                // the order of config.Groups.
                var drs = rdt.AsEnumerable().Where(o =>
                   {
                       bool b = true;
                       for (int i = 0; i < groups.Count(); i++)
                       {
                           var group = groups[i];
                           var s = Common.GetFirstWord(groups[i], '=');
                           string val = keys[i] ?? "";
                           if (val == "NULLNULLNULL")
                               val = "";
                           val = val.Trim();
                           var key = o[s];
                           if (key is DateTime)
                           {
                               // Dates are compared as "yyyy-MM-dd HH:mm:ss" text, so a shorter
                               // key matches every time that starts with it.
                               key = Convert.ToDateTime(key).ToString("yyyy-MM-dd HH:mm:ss");
                           }
                           var v = Convert.ToString(key);
                           if (v == null)
                               v = "";
                           v = v.Trim();
                           // A group with no "=" or ending in "=" needs an exact text match,
                           // except date columns, which match by prefix. A group with text after
                           // "=" always matches by prefix.
                           if (!group.Contains("=") || group.EndsWith("="))
                           {//如果是日期，则要作相似匹配
                               if (o[s] is DateTime)
                               {
                                   if (!v.StartsWith(val))
                                       b = false;
                               }
                               else
                               {
                                   if (val != v)
                                       b = false;
                               }
                           }
                           else
                           {
                               if (!v.StartsWith(val))
                                   b = false;
                           }
                       }
                       return b;
                   });

                // With no matches, an empty table with the same columns is returned; up to 20000
                // matches are copied out. Above that, the source table is returned unfiltered.
                var count = drs.Count();
                if (count == 0)
                    rdt = rdt.Clone();
                else if (count <= 2000 * 10)
                    rdt = drs.CopyToDataTable();
            }
            catch { throw; }
            return rdt;
        }


        /// <summary>保存报表，报表存的都是用Json的对象</summary>
        [HttpPost]
        public object Save(dynamic obj)
        {
            SysReportView report = Newtonsoft.Json.JsonConvert.DeserializeObject<SysReportView>(obj.ReportObj.Value);

            // A positive Id means an existing view to update; otherwise the report is inserted.
            if (report.Id > 0)
            {
                SysReportViewBiz.Proxy.Update(report);
            }
            else
            {
                SysReportViewBiz.Proxy.Insert(report);
            }
            // The Id is read after the insert or update call has run.
            return new { Id = report.Id };
        }
    }
}
