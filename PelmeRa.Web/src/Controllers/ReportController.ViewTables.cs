/*
 * Builds custom report views: it groups report rows by chosen columns, computes per-group
 * statistics (SUM, COUNT of distinct values, COUNT2 of rows, AVG, MAX, MIN) and builds the
 * matching grid layout. GetViewTable picks a path from CacheMode and the ASP.NET cache entry named
 * CacheTable. One path groups a DataTable kept in session in memory; the other runs SQL over a
 * database temp table when the data source returns no table. The in-memory path sorts rows by the
 * group columns and folds adjacent rows with GenViewTable2, while GenViewTable groups with LINQ
 * for the ungrouped and grand-total cases; both fill a Key column from the group values. Config
 * strings are ';'-separated items: column, column= or column=length for groups, and column=WAY for
 * stats.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;
using GalvaVio.Web.Report;
using GalvaVio.Web.DataAdapters;
using System.Web;
using System.Web.Caching;


namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController

    {
        /// <summary>
        /// Returns a view DataTable, a database result or SQL text, or a message string, with
        /// totalCount set by the path taken. CacheMode "1" builds the view in memory, "2" queries
        /// the temp table named by CacheTable, and any other value decides the path afresh.
        /// </summary>
        private object GetViewTable(ReportViewConfig config, bool fullMode, out int totalCount, string sysReportId)
        {
            try
            {
                // A chosen mode holds only while its cache entry lives; once the entry has expired
                // or been removed, the mode falls back to "0" so the path is decided again.
                if (CacheMode != "0" && System.Web.HttpContext.Current.Cache[CacheTable] == null)
                {
                    CacheMode = "0";
                }
                if (CacheMode == "1")
                {
                    // If the entry is not a DataTable, the as-cast gives null and
                    // GetViewTableFromCache loads the rows through RetrieveEntireItems instead.
                    DataTable dt = System.Web.HttpContext.Current.Cache[CacheTable] as DataTable;
                    return GetViewTableFromCache(config, dt, out totalCount, sysReportId);
                }
                else if (CacheMode == "2")
                {
                    return GetViewTableFromDataBase(config, fullMode, out totalCount, sysReportId);
                }
                else
                {
                    // Reports not in large data mode always take the in-memory path; passing null
                    // makes GetViewTableFromCache fetch and store the full rows itself.
                    if (!ReportDataUtil.IsUseLargeDataMode(sysReportId))
                    {
                        CacheMode = "1";
                        return GetViewTableFromCache(config, null, out totalCount, sysReportId);
                    }
                    //获取最大数据量
                    ReportPagerInfo pagerInfo = new ReportPagerInfo() { PageSize = int.MaxValue - 1 };
                    object data = DoGetData(pagerInfo, sysReportId);
                    // A null result is read as the rows having gone to the database temp table
                    // named CacheTable, so the SQL path is used from here on.
                    if (data == null)
                    {
                        CacheMode = "2";
                        // The "database" marker entry keeps mode "2" alive. DateTime.MaxValue is
                        // the no-absolute-expiration value, so only the ten-minute sliding window
                        // applies. When the entry leaves the cache for any reason, the callback
                        // drops the temp table named by the key.
                        HttpContext.Current.Cache.Insert(CacheTable, "database", null, DateTime.MaxValue, TimeSpan.FromMinutes(10), CacheItemPriority.High,
                            (key, value, reason) =>
                            {
                                ReportDataUtil.DropTempTable(key);
                            }
                            );
                        return GetViewTableFromDataBase(config, fullMode, out totalCount, sysReportId);
                    }
                    else
                    {
                        DataTable dt = data as DataTable;
                        // Storing the table under the report id lets RetrieveEntireItems reuse it;
                        // clearing conditionIsChange marks the stored copy as current.
                        ExtSessions.SessionExt(this).Set<System.Data.DataTable>(sysReportId, dt, 10);
                        conditionIsChange = false;
                        return GetViewTableFromCache(config, dt, out totalCount, sysReportId);
                    }
                }
            }
            catch
            {
                // Any failure while building the view, such as a configured group column missing
                // from the source table, ends here with totalCount 0 and a fixed message string
                // instead of an exception.
                totalCount = 0;
                return "原始视图数据列变更，请重新配置自定义视图。";
            }


        }

        /// <summary>
        /// Builds the grid for a custom view. Group columns come first in config order, then stat
        /// columns, each taken from the report's base columns by case-insensitive name. The user's
        /// saved column settings then reorder and retitle the columns.
        /// </summary>
        private CGridView CreateReportView(ReportViewConfig config, int viewId, string SysReportId, bool usePager = false)
        {
            StringBuilder groupSQL = new StringBuilder();
            CGridView gv = new CGridView();
            CGridView finalgv = new CGridView();
            List<CGridViewColumn> baseColumns = Common.GenReportGrid(SysReportId, true, "", "", viewId.ToString());
            // A group item is a column name, optionally followed by '=' and a prefix length; only
            // the part before '=' is matched here.
            string[] groups = config.Groups.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] stats = config.ColumnStats.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (groups.Length > 0)
            {
                gv.SkipChildSort = true;
                int groupIndex = -1;

                {
                    foreach (string group in groups)
                    {
                        groupIndex++;

                        // Only the text before '=' names the column, so 'Col=4' matches column
                        // Col; names not in the base grid are skipped.
                        var targetCol = baseColumns.Find(col => col.Name.ToLower() == group.ToLower().GetFirstWord('='));
                        if (targetCol != null)
                        {
                            gv.Columns.Add(targetCol);
                        }
                    }
                }
            }
            // Stat items read column=WAY; items with no way, or whose column is not in the base
            // grid, add nothing.
            foreach (string stat in stats)
            {
                string statColumn = stat.GetFirstWord('=');
                string statWay = stat.GetLastWord('=');
                if (!string.IsNullOrEmpty(statWay))
                {
                    var targetCol = baseColumns.Find(col => col.Name.ToLower() == statColumn.ToLower());
                    if (targetCol != null)
                    {
                        // SUM and AVG set a footer aggregate on the base column object itself; MAX
                        // and MIN fall through and add the column with no aggregate.
                        if (statWay == "SUM")
                        {
                            targetCol.AggSum();

                        }
                        else if (statWay.StartsWith("COUNT"))
                        {
                            // Counts are numbers whatever the source type. A new numeric column
                            // with the same name, width and both captions therefore takes the base
                            // column's place and sums the counts in the footer, and continue skips
                            // adding the base column.
                            var p = gv.AddNumColumn(targetCol.Name, targetCol.GetWidth(), "");
                            p.Cap(targetCol.Caption);
                            p.Cap2(targetCol.Caption2);
                            p.AggSum();
                            continue;
                        }
                        else if (statWay == "AVG")
                        {
                            targetCol.AggAvg();
                        }
                        // The same base column object is added, so the SUM or AVG marker set above
                        // travels with it.
                        gv.Columns.Add(targetCol);
                    }

                }

            }
            string scope = "";
            // Saved column settings for this user and branch; the call fills scope, which is
            // copied onto each matched column.
            var cols = ReportDataUtil.GetCustomViewCols(SysReportId, viewId.ToString(), this.user.OperBranchId, this.user.ID, ref scope);
            var _finalgv = new CGridView();
            finalgv.SkipChildSort = true;
            if (cols != null)
            {
                foreach (var colSetItem in cols)
                {
                    // Matched columns are changed in place, so width, caption, Id, printable flag
                    // and scope stay applied even if finalgv is discarded below.
                    var o = gv.Columns.Where(c => c.Name.ToLower() == colSetItem.ColName.ToLower()).FirstOrDefault();
                    if (o != null)
                    {
                        o.SetWidth(colSetItem.Width);
                        o.Cap(colSetItem.Title);
                        o.Id = colSetItem.Id;
                        o.Printable = colSetItem.IsPrintable;
                        o.Scope = scope;
                        finalgv.Columns.Add(o);
                    }
                }
            }
            // The saved order replaces the built grid only when it holds as many columns as the
            // built grid; otherwise the built order stays, carrying the settings applied above.
            if (gv.Columns.Count == finalgv.Columns.Count)
                gv = finalgv;
            if (groups.Length > 0)
            {
                // Grouped views key their rows by the Key column that GenViewTable and
                // GenViewTable2 fill.
                gv.SetKeyField("Key");
                gv.OpenFooter(usePager);
                gv.AdjustColWidth = true;
                gv.UseActiveRowId = false;

                // The totals caption goes in column 0 when there are no stats and in column 1
                // otherwise. In built order, column 1 is the second group column, or the first
                // stat column when there is a single group.
                int mergeIndex = 0;
                if (stats.Length > 0) mergeIndex = 1;
                gv.Columns[mergeIndex].FooterText = "合计:";
            }
            gv.UsePager = true;
            return gv;
        }
        #region CacheTable

        /// <summary>
        /// Builds grouped SQL over the temp table named CacheTable. It returns the query result
        /// when the group count fits one page or fullMode is set. Otherwise it returns SQL text:
        /// the paged query and the grand-total query, joined by '&amp;&amp;&amp;'.
        /// </summary>
        private object GetViewTableFromDataBase(ReportViewConfig config, bool fullMode, out int totalCount, string sysReportId)
        {
            totalCount = -1;

            StringBuilder selectCol = new StringBuilder();
            StringBuilder groupCol = new StringBuilder();
            StringBuilder statSelectCol = new StringBuilder();
            string[] groups = config.Groups.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string selections = null;
            var setupList = GalvaVio.Web.ReportDataUtil.GetReportSetupList2(sysReportId);
            StringBuilder totalCountSQL = new StringBuilder();

            int groupLen;
            // Drops groups whose column is not in the report setup, and groups whose length part
            // is neither empty nor an integer; e.g. Col, Col= and Col=3 stay while Col=x goes.
            groups = groups.Where(group =>
                setupList.Exists(match => string.Equals(match.ColumnCode, GalvaVio.Web.Common.GetFirstWord(group, '='), StringComparison.OrdinalIgnoreCase))
                && (!group.Contains("=") || group.EndsWith("=") || int.TryParse(group.GetLastWord('='), out groupLen))).ToArray();

            foreach (string group in groups)
            {
                string groupName = GalvaVio.Web.Common.GetFirstWord(group, '=');
                // The setup's ColumnCode supplies the column's spelling for the SQL, and the
                // length is re-printed through int.Parse, so 'code=07' becomes 'code=7'.
                string groupCol1 = setupList.Find(match => string.Equals(match.ColumnCode, groupName, StringComparison.OrdinalIgnoreCase)).ColumnCode;
                string groupItem = groupCol1;
                if (group.Contains("="))
                    groupItem += "=" + (group.EndsWith("=") ? "" : int.Parse(group.GetLastWord('=')).ToString());
                // GetGroupExpr turns the item into the SQL expression used in select, group by and
                // the Key expression.
                string s = Common.GetGroupExpr(groupItem, groupCol1, setupList);
                selectCol.Append("," + s + " as " + groupCol1);
                groupCol.Append("," + s);
                selections = Common.Link(selections, "+", s);
                // Nulls in the group column become '' in the temp table, so null and empty fall in
                // one group. These updates go in the same batch that runs the count.
                totalCountSQL.AppendLine($"update {CacheTable} set {groupCol1}='' where {groupCol1} is null");
            }

            //总行数
            if (groups.Length > 0)
            {
                // The count is the number of distinct group combinations, which is the number of
                // rows the grouped query returns; without groups totalCount stays -1.
                totalCountSQL.AppendLine("select count(*) from (select distinct " + selectCol.ToString().Trim(',') + " from " + CacheTable + ") a");
                totalCount = ReportDataUtil.GetCustomReportCount(totalCountSQL.ToString());
            }
            //统计列
            string[] stats = config.ColumnStats.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Stats whose column is not in the setup are dropped before any SQL is built.
            stats = stats.Where(stat => setupList.Exists(match => string.Equals(match.ColumnCode, stat.GetFirstWord('='), StringComparison.OrdinalIgnoreCase))).ToArray();
            foreach (string stat in stats)
            {
                string statName = stat.GetFirstWord('=');
                string statWay = stat.GetLastWord('=');
                var setupItem = setupList.Find(match => string.Equals(match.ColumnCode, statName, StringComparison.OrdinalIgnoreCase));
                string statColumn = setupItem.ColumnCode;
                string statColumn2 = statColumn;
                // Date columns are reduced to ten-character text in style 120 (yyyy-mm-dd), so
                // their stats work on the day rather than the full time.
                if (setupItem != null && setupItem.DbType == "date")
                    statColumn2 = "convert(varchar(10)," + statColumn + ",120)";
                // Ways GetStatWayExpr does not know give null and add no column.
                string statExpr = GetStatWayExpr(statWay, statColumn2);
                string selectCol2 = string.IsNullOrEmpty(statExpr) ? null : statExpr + " as " + statColumn;
                if (!string.IsNullOrEmpty(selectCol2))
                {
                    selectCol.Append("," + selectCol2);
                    statSelectCol.Append("," + selectCol2);
                }

            }
            string groupColumns = null;
            if (groups.Length > 0)
            {
                // The linked group expressions are aliased as [Key], giving each grouped row its
                // key; the trailing comma joins it to the column list.
                selections += " as [Key],";
                groupColumns = "group by " + groupCol.ToString().Trim(',');
            }
            string sql1 = "select " + selections + selectCol.ToString().Trim(',') + " from " + CacheTable + " " + groupColumns;
            // With no groups totalCount is -1, so the single ungrouped row comes back as data
            // whenever PagedTotalCount is not below -1.
            if (totalCount <= PagedTotalCount || fullMode)
            {
                return GalvaVio.Web.ReportDataUtil.GetCustomReportData(sql1);
            }
            else
            {
                // The stat query runs over the whole temp table without grouping, which gives
                // grand totals; the literal NULL is sent when there are no stats.
                string statInfoSQL = null;
                if (stats.Length > 0)
                    statInfoSQL = "select " + statSelectCol.ToString().Trim(',') + " from " + CacheTable;
                else
                    statInfoSQL = "NULL";
                // RowNum gives each grouped row a position in group-expression order for paging,
                // and '&&&' separates this query from the stat query.
                return "select * from (select " + selections + selectCol.ToString().Trim(',') + ",Row_Number() over (order by " + groupCol.ToString().Trim(',') + ") as RowNum " +
                    " from " + CacheTable + " " + groupColumns + " " +
                    ") a" + " &&&" + statInfoSQL;
            }


        }
        /// <summary>
        /// Maps a stat way to its SQL aggregate: COUNT counts distinct values, COUNT2 counts
        /// non-null values, and the others map by name. For example, COUNT with Qty gives
        /// count(distinct(Qty)). Unknown ways give null.
        /// </summary>
        private string GetStatWayExpr(string statWay, string fieldName)
        {
            if (statWay == "SUM")
            {
                return string.Format("sum({0})", fieldName);
            }
            else if (statWay == "COUNT")
            {
                return string.Format("count(distinct({0}))", fieldName);
            }
            else if (statWay == "COUNT2")
            {
                return string.Format("count({0})", fieldName);
            }
            else if (statWay == "AVG")
            {
                return string.Format("avg({0})", fieldName);
            }
            else if (statWay == "MAX")
            {
                return string.Format("max({0})", fieldName);
            }
            else if (statWay == "MIN")
            {
                return string.Format("min({0})", fieldName);
            }
            return null;
        }
        #endregion

        #region CacheMode

        /// <summary>
        /// Builds the view in memory from dt, or from the full source rows when dt is null. It
        /// returns the sorted view table, null when there are no rows, or the message string from
        /// RetrieveEntireItems.
        /// </summary>
        private object GetViewTableFromCache(ReportViewConfig config, DataTable dt, out int totalCount, string sysReportId)
        {
            totalCount = -1;


            if (dt == null)
            {
                // true asks RetrieveEntireItems to refuse source data above the row limit; its
                // message string is passed back unchanged.
                object o = RetrieveEntireItems(true, sysReportId);
                if (o == null)
                    return null;
                if (o is DataTable)
                    dt = o as DataTable;
                else
                {
                    return o;
                }
            }

            // An empty table, or one whose first cell reads "-1", means there is no data to view.
            if (dt.Rows.Count == 0 || dt.Rows[0][0].ToString() == "-1")
            {
                return null;
            }


            DataTable dtReturn = null;

            DataTable dtStat = null;

            string[] groups = config.Groups.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // GroupInfo records each group's column index, type and prefix length once, for the
            // sort comparer and GenViewTable2.
            List<GroupInfo> groupInfoList = new List<GroupInfo>();
            foreach (var group in groups)
            {
                GroupInfo groupColumn = new GroupInfo();
                groupColumn.Name = group.GetFirstWord('=');
                groupColumn.FieldIndex = dt.Columns.IndexOf(groupColumn.Name);
                groupColumn.DataType = dt.Columns[groupColumn.FieldIndex].DataType;
                groupColumn.Len = 0;
                // Len 0 means the whole value; 'Col=5' groups by the first five characters of the
                // value's text.
                if (group.Contains("=") && !group.EndsWith("="))
                {
                    groupColumn.Len = Convert.ToInt32(group.GetLastWord('='));
                }
                groupInfoList.Add(groupColumn);
            }

            string[] stats = config.ColumnStats.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);



            dtReturn = new DataTable();
            dtStat = new DataTable();


            if (groups.Length > 0)
            {
                // Key comes first and holds the ';'-linked group values.
                dtReturn.Columns.Add("Key", typeof(string));
            }

            foreach (string group in groups)
            {
                var groupCol = group.GetFirstWord('=');
                if (dt.Columns[groupCol] != null)
                {
                    var dc = Common.CopyColumn(dt.Columns[groupCol]);
                    // A prefix group holds cut text, so its column becomes string even if the
                    // source is a number or date.
                    if (group.Contains("=") && !group.EndsWith("="))
                        dc.DataType = typeof(string);
                    dtReturn.Columns.Add(dc);
                }
            }

            foreach (string stat in stats)
            {
                string statColumn = stat.GetFirstWord('=');
                string statWay = stat.GetLastWord('=');
                if (!string.IsNullOrEmpty(statWay))
                {
                    var dataColumn = dt.Columns[statColumn];
                    if (dataColumn != null)
                    {
                        var dc = Common.CopyColumn(dt.Columns[statColumn]);
                        // Counts are integers whatever the source type. dtStat gets its own copy
                        // of the column because a DataColumn can belong to only one table.
                        if (statWay.StartsWith("COUNT"))
                            dc.DataType = typeof(Int32);
                        dtReturn.Columns.Add(dc);

                        var dc2 = Common.CopyColumn(dt.Columns[statColumn]);
                        if (statWay.StartsWith("COUNT"))
                            dc2.DataType = typeof(Int32);
                        dtStat.Columns.Add(dc2);
                    }
                }

            }


            // Without groups, GenViewTable folds every row into one row of totals.
            if (groups.Length == 0)
            {
                GenViewTable(dt, dtReturn, groups, stats);
            }
            else
            {
                // Rows are copied into a list so they can be sorted without reordering dt.
                List<DataRow> rows = new List<DataRow>();
                foreach (DataRow sourceRow in dt.Rows)
                {
                    if (sourceRow != null)
                        rows.Add(sourceRow);
                }
                // GenViewTable2 merges only adjacent rows with equal keys. Rows must therefore be
                // sorted by the same group columns in the same order, comparing column by column
                // until one differs.
                rows.Sort((r1, r2) =>
                {
                    foreach (var groupColumn in groupInfoList)
                    {
                        // Strings compare after VarToStr with the culture-aware CompareTo.
                        if (groupColumn.DataType == typeof(string))
                        {
                            string s1 = Common.VarToStr(r1[groupColumn.FieldIndex]);
                            string s2 = Common.VarToStr(r2[groupColumn.FieldIndex]);
                            int i = s1.CompareTo(s2);
                            if (i != 0)
                            {
                                return i;
                            }
                        }
                        else if (groupColumn.DataType == typeof(DateTime))
                        {
                            // Dates compare as formatted text, cut to the prefix length when one
                            // is set, to match the key GenViewTable2 builds; e.g. length 7
                            // compares only yyyy-MM.
                            string s1 = r1[groupColumn.FieldIndex].VarToDate().ToString("yyyy-MM-dd HH:mm:ss");
                            string s2 = r2[groupColumn.FieldIndex].VarToDate().ToString("yyyy-MM-dd HH:mm:ss");
                            if (groupColumn.Len > 0)
                            {
                                s1 = s1.Substring(0, (s1.Length > groupColumn.Len ? groupColumn.Len : s1.Length));
                                s2 = s2.Substring(0, (s2.Length > groupColumn.Len ? groupColumn.Len : s2.Length));
                            }
                            int i = s1.CompareTo(s2);
                            if (i != 0)
                            {
                                return i;
                            }
                        }

                        else if (groupColumn.Len > 0)
                        {
                            // A prefix group on another type compares the same cut text that
                            // forms the key.
                            string s1 = r1[groupColumn.FieldIndex].ToString();
                            string s2 = r2[groupColumn.FieldIndex].ToString();
                            s1 = s1.Substring(0, (s1.Length > groupColumn.Len ? groupColumn.Len : s1.Length));
                            s2 = s2.Substring(0, (s2.Length > groupColumn.Len ? groupColumn.Len : s2.Length));
                            int i = string.CompareOrdinal(s1, s2);
                            if (i != 0)
                            {
                                return i;
                            }
                        }
                        else
                        {
                            // Any other type without a prefix length compares as double.
                            double f1 = r1[groupColumn.FieldIndex].VarToFloat();
                            double f2 = r2[groupColumn.FieldIndex].VarToFloat();
                            int i = f1.CompareTo(f2);
                            if (i != 0)
                            {
                                return i;
                            }
                        }

                    }
                    return 0;
                });

                // The sorted rows are folded into dtReturn, one row per run of equal keys.
                GenViewTable2(rows, dtReturn, groupInfoList, stats, sysReportId);
            }
            // SortTable orders the grouped result by config, and totalCount takes the row count of
            // the table it returns.
            var p = SortTable(dtReturn, config);
            if (p.Rows.Count > PagedTotalCount)
            {
                // When the view exceeds one page, dtStat gets one row of grand totals: the empty
                // groups array makes GenViewTable put every filtered source row into a single
                // group.
                GenViewTable(ViewTableFilter(dt, sysReportId), dtStat, new string[] { }, stats);
                DataSet ds = new DataSet();
                ds.Tables.Add(p);
                ds.Tables.Add(dtStat);
            }
            totalCount = p.Rows.Count;

            return p;

        }

        /// <summary>
        /// Reuses the session table unless it is empty or the conditions changed. OnQuanerelList is
        /// tried first, then DoGetData. With checkMax, more than QueryPage_GetMaxStatOriginalRows
        /// rows returns a message string, and the table is not stored.
        /// </summary>
        private object RetrieveEntireItems(bool checkMax, string sysReportId)
        {
            // The session copy is refreshed when it is empty or when the query conditions have
            // changed.
            DataTable data = ExtSessions.SessionExt(this).Get<System.Data.DataTable>(sysReportId);
            if (data.Rows.Count == 0 || conditionIsChange)
            {
                //获取最大数据量
                ReportPagerInfo pagerInfo = new ReportPagerInfo() { PageSize = int.MaxValue };

                // OnQuanerelList returns null unless overridden, so DoGetData is the default
                // source.
                DataTable datax = OnQuanerelList(pagerInfo);
                if (datax == null)
                {
                    datax = DoGetData(pagerInfo, sysReportId);
                }
                // SortDataSource takes the table by ref, so it can hand back a different table.
                SortDataSource(ref datax);
                data = datax;
                if (checkMax && data != null && data.Rows.Count > QueryPage_GetMaxStatOriginalRows)
                {
                    return "原始数据量太大，超过" + QueryPage_GetMaxStatOriginalRows.ToString() + "条，不允许自定义视图！";
                }
                // The table is stored with a lifetime argument of 10, and conditionIsChange is
                // cleared so the next call reuses it.
                ExtSessions.SessionExt(this).Set<System.Data.DataTable>(sysReportId, data, 10);
                conditionIsChange = false;
            }

            return data;
        }

        /// <summary>
        /// For the one report id named, rows whose ItemId reads as empty text through VarToStr are
        /// dropped before grand totals; every other report passes through unchanged.
        /// </summary>
        private DataTable ViewTableFilter(DataTable dt, string sysReportId)
        {
            if (sysReportId == "Rm_Query_ItemSummary_Branch")
            {
                return dt.AsEnumerable().Where(a => BaseUtil.VarToStr(a["ItemId"]) != "").CopyToDataTable();
            }
            else
                return dt;
        }
        /// <summary>
        /// Groups rows with LINQ and adds one row per group to the target table, carrying group
        /// columns, Key and stats; unlike GenViewTable2 it needs no sorted input. An empty groups
        /// array puts every row under the single key ONLYONE.
        /// </summary>
        private void GenViewTable(DataTable dt, DataTable dtStat, string[] groups, string[] stats)
        {
            dt.AsEnumerable().GroupBy(dr =>
            {
                if (groups.Length == 0)
                    return "ONLYONE";
                List<object> keyParts = new List<object>();
                foreach (string group in groups)
                {
                    // Whole-value groups put the raw cell value in the key. Prefix groups put the
                    // first len characters of its text; dates are first formatted as yyyy-MM-dd
                    // HH:mm:ss, so length 10 groups by day.
                    if (!group.Contains("=") || group.EndsWith("="))
                    {
                        keyParts.Add(dr[group.GetFirstWord('=')]);
                    }
                    else
                    {
                        //特殊分组
                        string colname = group.GetFirstWord('=');
                        int len = Convert.ToInt32(group.GetLastWord('='));
                        object ov = dr[colname];
                        if (ov is DateTime)
                        {
                            ov = Convert.ToDateTime(ov).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        keyParts.Add(ov.ToString().Substring(0, (ov.ToString().Length > len ? len : ov.ToString().Length)));
                    }

                }
                return keyParts.ToArray();
            }, new KeyEqualityComparer()).Select(g =>
            {
                // Rows are added inside Select, and the ToList at the end forces the lazy query to
                // run; without it no row would be added.
                DataRow dr = dtStat.NewRow();

                // Key parts are trimmed, empty ones become NULLNULLNULL, and the parts are linked
                // with ';' through Common.Link. For example, parts "A " and "" contribute A and
                // NULLNULLNULL.
                if (groups.Length > 0)
                {
                    object[] keys = g.Key as object[];
                    string key = null;
                    for (int i = 0; i < groups.Length; i++)
                    {
                        dr[groups[i].GetFirstWord('=')] = keys[i];
                        var p = Convert.ToString(keys[i]);
                        if (p != null)
                        {
                            p = p.Trim();
                        }
                        if (String.IsNullOrEmpty(p))
                        {
                            p = "NULLNULLNULL";
                        }
                        key = Common.Link(key, ";", p);

                    }
                    dr["Key"] = key;
                }
                // StatColumns writes each stat computed over this group's rows.
                StatColumns(stats, dr, g);
                dtStat.Rows.Add(dr);
                return dr;
            }).ToList();
        }
        /// <summary>
        /// Makes one pass over rows already sorted by the group columns. A group ends when a row's
        /// key differs from the previous row's, and its stats are then flushed from running
        /// accumulators in resultA, one slot per stat item. Equal keys that are not adjacent would
        /// produce separate rows, so the sort in GetViewTableFromCache must match this key.
        /// </summary>
        private void GenViewTable2(List<DataRow> rows, DataTable dtStat, List<GroupInfo> groups, string[] stats, string sysReportId)
        {
            var setupList = GalvaVio.Web.ReportDataUtil.GetReportSetupList2(sysReportId);
            // lastKeys holds the previous row's key, and resultA holds one accumulator per stat
            // item.
            object[] lastKeys = null;
            DataRow currentDataRow = null;
            object[] resultA = new object[stats.Length];
            InitStatGroupValues(resultA);
            IEqualityComparer<object> cmp = new KeyEqualityComparer();
            for (int i = 0; i < rows.Count; i++)
            {
                DataRow rowItem = rows[i];
                object[] keys = new object[groups.Count];
                int index = -1;
                foreach (var groupColumn in groups)
                {
                    index++;
                    // Keys are built as in GenViewTable, except that dates in whole-value groups
                    // also become text here.
                    if (groupColumn.Len == 0)
                    {
                        var val = rowItem[groupColumn.Name];
                        if (val is DateTime)
                        {
                            val = Convert.ToDateTime(val).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        keys[index] = val;
                    }
                    else
                    {
                        string colname = groupColumn.Name;
                        var ov = rowItem[colname];
                        if (ov is DateTime)
                        {
                            ov = Convert.ToDateTime(ov).ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        keys[index] = ov.ToString().Substring(0, (ov.ToString().Length > groupColumn.Len ? groupColumn.Len : ov.ToString().Length));
                    }

                }


                // On a key change, the finished row gets its stats and is added, the accumulators
                // are reset, and a new row starts with its group columns and Key; currentDataRow
                // is null only before the first group.
                if (!cmp.Equals(lastKeys, keys))
                {
                    if (currentDataRow != null)
                    {
                        StatColumns2(stats, currentDataRow, resultA);
                        dtStat.Rows.Add(currentDataRow);
                    }
                    InitStatGroupValues(resultA);
                    // New rows come from dtStat so they carry its columns, but each is only added
                    // once its stats are written.
                    currentDataRow = dtStat.NewRow();

                    object[] groupKeyValues = keys;
                    string key = null;
                    for (int j = 0; j < groups.Count; j++)
                    {
                        var group = groups[j];
                        currentDataRow[group.Name] = groupKeyValues[j];
                        var p = Convert.ToString(groupKeyValues[j]);
                        if (p != null)
                        {
                            p = p.Trim();
                        }
                        if (String.IsNullOrEmpty(p))
                        {
                            p = "NULLNULLNULL";
                        }
                        key = Common.Link(key, ";", p);
                    }
                    currentDataRow["Key"] = key;

                }
                {
                    // Every row, including the first of a new group, is folded into the
                    // accumulators.
                    for (int j = 0; j < stats.Length; j++)
                    {
                        string statColumn = stats[j].GetFirstWord('=');
                        string statWay = stats[j].GetLastWord('=');
                        if (statWay == "SUM")
                        {
                            // SUM keeps a running decimal total.
                            resultA[j] = Common.VarToDecimal(resultA[j]) + Common.VarToDecimal(rowItem[statColumn]);
                        }
                        else if (statWay == "COUNT2")
                        {
                            // COUNT2 adds one for each row, whatever its value.
                            resultA[j] = Common.VarToDecimal(resultA[j]) + 1;
                        }
                        else if (statWay == "COUNT")
                        {
                            // COUNT collects every value and leaves the distinct count to
                            // StatColumns2; values of date-typed columns are cut to the day first,
                            // so two times on one day count once.
                            if (resultA[j] == null) resultA[j] = new List<object>();
                            var tableSetup = setupList.Find(match => match.ColumnCode == statColumn);
                            object oV = rowItem[statColumn];
                            if (tableSetup != null && tableSetup.DbType == "date")
                                oV = Convert.ToDateTime(oV).Date;
                            (resultA[j] as List<object>).Add(oV);
                        }
                        else if (statWay == "AVG")
                        {
                            // AVG keeps a [sum, count] pair; e.g. values 2, 4 and 9 leave [15, 3],
                            // which StatColumns2 turns into 5.
                            if (resultA[j] == null) resultA[j] = new object[2];
                            var ao = resultA[j] as object[];
                            ao[0] = Common.VarToDecimal(ao[0]) + Common.VarToDecimal(rowItem[statColumn]);
                            ao[1] = Common.VarToDecimal(ao[1]) + 1;

                        }
                        else if (statWay == "MAX")
                        {
                            // For DateTime columns a DBNull counts as DateTime.MinValue. A null
                            // slot means no value yet, so the first row of a group always sets it.
                            if (rowItem.Table.Columns[statColumn].DataType == typeof(DateTime))
                            {
                                DateTime dv = rowItem[statColumn] is DBNull ? DateTime.MinValue : Convert.ToDateTime(rowItem[statColumn]);
                                if (resultA[j] == null || dv > Convert.ToDateTime(resultA[j]))
                                    resultA[j] = dv;
                            }
                            else if (resultA[j] == null || (Common.VarToDecimal(rowItem[statColumn]) > Common.VarToDecimal(resultA[j])))
                            {
                                resultA[j] = Common.VarToDecimal(rowItem[statColumn]);
                            }
                        }
                        else if (statWay == "MIN")
                        {
                            // As for MAX, a DBNull date becomes DateTime.MinValue, so it wins the
                            // minimum for its group.
                            if (rowItem.Table.Columns[statColumn].DataType == typeof(DateTime))
                            {
                                DateTime dv = rowItem[statColumn] is DBNull ? DateTime.MinValue : Convert.ToDateTime(rowItem[statColumn]);
                                if (resultA[j] == null || dv < Convert.ToDateTime(resultA[j]))
                                    resultA[j] = dv;
                            }
                            else if (resultA[j] == null || (Common.VarToDecimal(rowItem[statColumn]) < Common.VarToDecimal(resultA[j])))
                            {
                                resultA[j] = Common.VarToDecimal(rowItem[statColumn]);
                            }
                        }
                    }
                }

                // The current key becomes the reference for the next row.
                lastKeys = keys;

            }


            // The last group is flushed after the loop; with no rows, nothing is added.
            if (currentDataRow != null)
            {
                StatColumns2(stats, currentDataRow, resultA);
                dtStat.Rows.Add(currentDataRow);
            }
        }
        /// <summary>
        /// Null marks an empty accumulator: SUM and COUNT2 start from it through VarToDecimal,
        /// COUNT and AVG create their list or pair on first use, and MAX and MIN take the first
        /// value they see.
        /// </summary>
        private void InitStatGroupValues(object[] resultA)
        {
            for (int j = 0; j < resultA.Length; j++)
            {
                resultA[j] = null;
            }
        }
        /// <summary>
        /// Computes each stat over one LINQ group and writes it into dr. Any failure, such as
        /// Convert.ToDecimal on a DBNull for MAX or MIN, is rethrown as an Exception whose message
        /// names the column and the way.
        /// </summary>
        private void StatColumns(string[] stats, DataRow dr, IGrouping<object, DataRow> g)
        {

            foreach (string stat in stats)
            {
                string statColumn = stat.GetFirstWord('=');
                string statWay = stat.GetLastWord('=');
                if (!string.IsNullOrEmpty(statWay))
                {
                    try
                    {
                        if (statWay == "SUM")
                        {
                            dr[statColumn] = g.Sum(e => e[statColumn].VarToDecimal());
                        }
                        else if (statWay == "COUNT")
                        {

                            // Distinct compares boxed values with Equals, so repeated values count
                            // once and all DBNulls count as one value.
                            dr[statColumn] = g.Select(e => e[statColumn]).Distinct().Count();
                        }
                        else if (statWay == "COUNT2")
                        {

                            // COUNT2 counts every row of the group.
                            dr[statColumn] = g.Select(e => e[statColumn]).Count();
                        }
                        else if (statWay == "AVG")
                        {
                            dr[statColumn] = g.Average(e => e[statColumn].VarToDecimal());
                        }
                        else if (statWay == "MAX")
                        {
                            // Dates are detected by the column's type name, with DBNull taken as
                            // DateTime.MinValue.
                            if (dr.Table.Columns[statColumn].DataType.Name.ToLower() == "datetime")
                            {
                                dr[statColumn] = g.Max(e => e[statColumn] is DBNull ? DateTime.MinValue : Convert.ToDateTime(e[statColumn]));
                            }
                            else
                            {
                                dr[statColumn] = g.Max(e => Convert.ToDecimal(e[statColumn]));
                            }

                        }
                        else if (statWay == "MIN")
                        {
                            if (dr.Table.Columns[statColumn].DataType.Name.ToLower() == "datetime")
                            {
                                dr[statColumn] = g.Min(e => e[statColumn] is DBNull ? DateTime.MinValue : Convert.ToDateTime(e[statColumn]));
                            }
                            else
                            {
                                dr[statColumn] = g.Min(e => Convert.ToDecimal(e[statColumn]));
                            }

                        }
                    }
                    catch
                    {
                        throw new Exception(string.Format("统计列{0}和统计方法{1}数据转换错误!", statColumn, statWay));
                    }


                }

            }

        }
        /// <summary>
        /// Turns one group's running accumulators into final values in dr. The slot index advances
        /// for every stat item, even ones with no way, so it stays aligned with resultA.
        /// </summary>
        private void StatColumns2(string[] stats, DataRow dr, object[] resultA)
        {
            int resultIndex = -1;
            foreach (string stat in stats)
            {
                resultIndex++;
                string statColumn = stat.GetFirstWord('=');
                string statWay = stat.GetLastWord('=');
                if (!string.IsNullOrEmpty(statWay))
                {
                    if (statWay == "SUM")
                    {
                        dr[statColumn] = Convert.ToDecimal(resultA[resultIndex]);
                    }
                    else if (statWay == "COUNT2")
                    {

                        dr[statColumn] = Convert.ToInt32(resultA[resultIndex]);
                    }
                    else if (statWay == "COUNT")
                    {
                        // COUNT reduces the collected values to their distinct count, and the list
                        // is then cleared.
                        var countedValues = resultA[resultIndex] as List<object>;
                        dr[statColumn] = countedValues.Distinct().Count();
                        countedValues.Clear();
                    }
                    else if (statWay == "AVG")
                    {
                        var ao = resultA[resultIndex] as object[];
                        // AVG divides the sum by the row count; e.g. [15, 3] gives 5.
                        dr[statColumn] = Convert.ToDecimal(ao[0]) / Convert.ToInt32(ao[1]);
                    }
                    else if (statWay == "MAX")
                    {
                        // MAX keeps a DateTime result as a date and writes everything else as
                        // decimal.
                        dr[statColumn] = resultA[resultIndex] is DateTime ? resultA[resultIndex] : Convert.ToDecimal(resultA[resultIndex]);
                    }
                    else if (statWay == "MIN")
                    {
                        // MIN follows the same rule as MAX: dates stay dates, other values become
                        // decimal.
                        dr[statColumn] = resultA[resultIndex] is DateTime ? resultA[resultIndex] : Convert.ToDecimal(resultA[resultIndex]);
                    }
                }

            }
        }
        /// <summary>
        /// Hook for a derived controller to supply the full row list; the base returns null, which
        /// makes RetrieveEntireItems call DoGetData.
        /// </summary>
        protected virtual DataTable OnQuanerelList(ReportPagerInfo pagerInfo)
        {
            return null;
        }
        #endregion
    }

}
