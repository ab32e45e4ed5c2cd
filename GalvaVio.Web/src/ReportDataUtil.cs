/*
 * Reads and maintains report metadata kept in SQL tables (reports, views, graphs, conditions,
 * column setups and column settings) and runs a report's stored procedure to fetch its rows. Each
 * public method opens its own DbContext from DbFactory inside a using block, so calls share no
 * state other than the database. GetReportSetupList builds a report's column list in two passes.
 * It first takes the displayed SysReportSetup rows that pass the adapter's visibility and
 * price-permission checks, then overlays the personal or shared column settings returned by
 * GetListByParamsD. GetReportData looks up the report's procedure, passes the caller's parameters
 * plus paging values, and writes the total row count back into the pager. SyncReportCondi uses
 * GetAllReportSetups and GetCondiItems to delete filter conditions whose column is gone and to
 * insert hidden filter conditions for columns nothing covers yet.
 */
using VellaVio.Web;
using GalvaVio.Web.DataAccess;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace GalvaVio.Web
{

    public class ReportDataUtil
    {
        private static SqlParameter SqlParam(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        #region 相关报表
        /// <summary>
        /// Collects reports linked to sysReportId in either direction of SysReportRelated. The
        /// union's second column takes the name BReportId from the first branch, so both directions
        /// join SysReport on the other report's id. FOR XML PATH('') joins the rows, each prefixed
        /// with ';', in relation Id order, and STUFF drops the first character.
        /// </summary>
        public static string GetRelatedReports(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                string sql = @"
select STUFF((
select ';'+b.Id+'='+b.Name from
(
select a.Id,a.BReportId from SysReportRelated a where a.AReportId=@ReportId union 
select a.Id,a.AReportId from SysReportRelated a where a.BReportId=@ReportId
) a
left join SysReport b on a.BReportId=b.Id order by a.Id
for xml path('')),1,1,'')";
                // The result has the form "Id=Name;Id=Name", with no leading separator.
                return ctx.GetScalar(sql, new[] { SqlParam("@ReportId", sysReportId) }).ToString();
            }
        }
        #endregion

        #region 获取FuncUrl
        /// <summary>
        /// Makes two lookups on one context. It reads the report's FuncNo, then uses it as the
        /// SysFunc Id. It returns the function's Name and FuncUrl joined by '$', as in "Name$Url".
        /// The second query runs even when the first finds nothing.
        /// </summary>
        public static string GetReportFunc(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var funcNo = Convert.ToString(ctx.GetScalar("select FuncNo from SysReport where Id=@Id", new[] { SqlParam("@Id", sysReportId) }));
                var sql = "select Name+'$'+FuncUrl from SysFunc where Id=@Id";
                return Convert.ToString(ctx.GetScalar(sql, new[] { SqlParam("@Id", funcNo) }));
            }
        }
        #endregion

        #region 特殊报表，大数据模式
        /// <summary>
        /// The raw column value is turned into a bool by Common.VarToBool.
        /// </summary>
        public static bool IsUseLargeDataMode(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                return Common.VarToBool(ctx.GetScalar("select UseLargeDataMode from SysReport where Id=@Id", new[] { SqlParam("@Id", sysReportId) }));
            }
        }
        #endregion

        #region 视图处理
        /// <summary>
        /// Returns the views shared by everyone (SysOperId '0') plus those owned by the user the
        /// adapter reports as current. Each entry has the form "Id=ViewName".
        /// </summary>
        public static List<object> GetReportViews(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select convert(varchar(20),Id)+'='+ViewName from SysReportView where SysReportId=@SysReportId and SysOperId in ('0',@OperId)";
                return ctx.GetArray(sql, new[] { SqlParam("@SysReportId", sysReportId), SqlParam("@OperId", Convert.ToString(WebSoftGlobal.Adapter.GetUserID())) }).ToList();
            }
        }

        /// <summary>
        /// Same query as the overload above, but the owner id is supplied by the caller instead of
        /// being read from the adapter.
        /// </summary>
        public static List<object> GetReportViews(string sysReportId, string operId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select convert(varchar(20),Id)+'='+ViewName from SysReportView where SysReportId=@SysReportId and SysOperId in ('0',@OperId)";
                return ctx.GetArray(sql, new[] { SqlParam("@SysReportId", sysReportId), SqlParam("@OperId", operId) }).ToList();
            }
        }

        public static DataTable GetReportGraphs(string sysReportId, string viewId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                // graphType is the single character at 1-based position 15 of the GraphConfig
                // text, so this column depends on the exact layout of that stored text.
                var sql = "select convert(varchar(20),Id)+'='+GraphName as name,substring(graphConfig,15,1) as graphType from SysReportGraph where SysReportId=@SysReportId and SysReportViewId =@ViewId";
                return DbUtil.ConvertTableFromReader(ctx.GetRecordReader(sql, new[] { SqlParam("@SysReportId", sysReportId), SqlParam("@ViewId", viewId) }));
            }
        }

        /// <summary>
        /// Graph settings are stored as JSON text in SysReportGraph.GraphConfig and deserialized
        /// with Json.NET into ReportGraphConfig. The integer id is formatted directly into the
        /// statement.
        /// </summary>
        public static ReportGraphConfig GetGraphConfig(int graphId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select GraphConfig from SysReportGraph where Id=" + graphId.ToString();
                return JsonConvert.DeserializeObject<ReportGraphConfig>(Convert.ToString(ctx.GetScalar(sql)));
            }
        }
        #endregion

        /// <summary>
        /// View settings are stored as JSON in SysReportView.ViewConfig and deserialized into
        /// ReportViewConfig, using the same pattern as GetGraphConfig.
        /// </summary>
        public static ReportViewConfig GetViewConfig(int viewId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select ViewConfig from SysReportView where Id=" + viewId.ToString();
                return JsonConvert.DeserializeObject<ReportViewConfig>(Convert.ToString(ctx.GetScalar(sql)));
            }
        }

        /// <summary>
        /// Returns the raw SubViewColSetting text that SetViewSubCols writes.
        /// </summary>
        public static string GetViewSubCols(int viewId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select SubViewColSetting from SysReportView where Id=" + viewId.ToString();
                return Convert.ToString(ctx.GetScalar(sql));
            }
        }

        public static string GetViewName(string viewId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select ViewName from SysReportView where Id=@Id";
                return Convert.ToString(ctx.GetScalar(sql, new[] { SqlParam("@Id", viewId) }));
            }
        }
        /// <summary>
        /// Overwrites the view's SubViewColSetting. Because of SqlParam, a null subCols is stored
        /// as an empty string.
        /// </summary>
        public static void SetViewSubCols(string viewId, string subCols)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "update SysReportView set SubViewColSetting=@SubCols where Id=@Id";
                ctx.Execute(sql, new[] { SqlParam("@SubCols", subCols), SqlParam("@Id", viewId) });
            }
        }

        /// <summary>
        /// Loads a report's condition definitions, ordered by DisplayIndex. By default only visible
        /// conditions are returned. With all set to true, the IsVisible clause is dropped, which
        /// SyncReportCondi needs because the conditions it inserts are hidden.
        /// </summary>
        public static List<ReportCondiItem> GetCondiItems(string sysReportId, bool all = false)
        {
            using (DbContext dbctx = DbFactory.CreateContext())
            {
                List<ReportCondiItem> result = new List<ReportCondiItem>();
                string strtmp = "and IsVisible=1";
                if (all)
                {
                    // A null string concatenates as empty, so the WHERE clause ends right after
                    // the SysReportId test.
                    strtmp = null;
                }
                var sql = "select DefaultValue,ParamDesc,ParamInfo,ParamName,ParamType,MapSql,IsFilterField,Validators,Id,MapColumn,IsDisabled from SysReportCondi where SysReportId=@SysReportId " + strtmp + " order by DisplayIndex";
                IDataReader reader = dbctx.GetRecordReader(sql, new[] { SqlParam("@SysReportId", sysReportId) });
                while (reader.Read())
                {
                    // Reader indexes 0 to 10 follow the order of the select list above, so the two
                    // must change together.
                    result.Add(new ReportCondiItem
                    {
                        DefaultValue = Common.VarToStr(reader[0]),
                        ParamDesc = Common.VarToStr(reader[1]),
                        ParamInfo = Common.VarToStr(reader[2]),
                        ParamName = Common.VarToStr(reader[3]),
                        ParamType = Common.VarToStr(reader[4]),
                        MapSql = Common.VarToStr(reader[5]),
                        IsFilterField = Common.VarToBool(reader[6]),
                        Validators = Common.VarToStr(reader[7]),
                        Id = Common.VarToInt(reader[8]),
                        MapColumn = Common.VarToStr(reader[9]),
                        IsDisabled = Common.VarToBool(reader[10])
                    });
                }
                // The reader is closed before the using block disposes the context.
                reader.Close();
                return result;
            }
        }

        /// <summary>
        /// Returns the column layout for one view. If the user has personal settings (Scope 0),
        /// those rows are returned; otherwise the shared rows (Scope '1') are. Scope is overwritten
        /// with the Scope of the rows read, so the caller learns which set applied; it is left
        /// untouched when nothing is found. An empty result is returned as null, not as an empty
        /// list.
        /// </summary>
        public static List<ReportColSetting> GetCustomViewCols(string sysReportId, string viewId, string userBranchId, string userId, ref string Scope)
        {
            using (DbContext dbctx = DbFactory.CreateContext())
            {
                StringBuilder select = new StringBuilder();
                select.Append(@"
                        IF EXISTS (select 1
	                        from SysReportColSetting a
	                        where UserId = @UserId and  a.SysReportId = @SysReportId  and a.ViewId=@ViewId AND a.Scope =0
                        )
                        BEGIN
	                        select ColName,DisplayIndex,IsFrozen,IsPrintable,Title,Width,Id,Scope
                            from SysReportColSetting a
	                        where UserId = @UserId and a.SysReportId = @SysReportId  and a.ViewId=@ViewId AND a.Scope =0
	                        order by a.DisplayIndex asc 
                        END
                        ELSE
                        BEGIN
	                        select ColName,DisplayIndex,IsFrozen,IsPrintable,Title,Width,Id,Scope
                            from SysReportColSetting a
	                        where Scope='1' and  a.SysReportId = @SysReportId and a.ViewId=@ViewId
	                        order by a.DisplayIndex asc 
                        END");
                var reader = dbctx.GetRecordReader(select.ToString(), new[] { SqlParam("@UserId", userId), SqlParam("@SysReportId", sysReportId), SqlParam("@ViewId", viewId) });
                List<ReportColSetting> dicConfig = new List<ReportColSetting>();
                while (reader.Read())
                {
                    // All rows come from one branch of the IF, so every row carries the same Scope
                    // value.
                    Scope = Common.VarToStr(reader["Scope"]);
                    dicConfig.Add(new ReportColSetting() { ColName = Common.VarToStr(reader[0]), DisplayIndex = Common.VarToInt(reader[1]), IsFrozen = Common.VarToBool(reader[2]), IsPrintable = Common.VarToBool(reader[3]), Title = Common.VarToStr(reader[4]), Width = Common.VarToInt(reader[5]), Id = Common.VarToInt(reader[6]) });
                }
                reader.Close();
                return dicConfig.Count > 0 ? dicConfig : null;
            }
        }

        /// <summary>
        /// Returns null when no SysReport row has the given id.
        /// </summary>
        public static ReportConfig GetReportById(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select Id,Title,FuncNo,ReportTip from SysReport where Id=@Id";
                var arr = ctx.GetArray(sql, new[] { SqlParam("@Id", sysReportId) });
                if (arr != null && arr.Length > 0)
                    return new ReportConfig() { Id = Common.VarToStr(arr[0]), Title = Common.VarToStr(arr[1]), FuncNo = Common.VarToStr(arr[2]), ReportTip = Common.VarToStr(arr[3]) };
                return null;
            }
        }

        /// <summary>
        /// For each calculated setup column (IsCalc 1, DisplayFlag '1'), adds a DataColumn whose
        /// Expression comes from Common.ConvertExpression of CalcExpr, and DataTable evaluates it
        /// for every row. The column type is string when DbType is "string" and decimal otherwise.
        /// Adding a name already present in result makes Columns.Add throw. The same table instance
        /// is changed in place and returned.
        /// </summary>
        public static DataTable FixCalcColumns(string sysReportId, DataTable result)
        {
            foreach (var item in GetReportCalcColumns(sysReportId))
            {
                DataColumn dc = new DataColumn();
                if (item.DbType == "string")
                {
                    dc.DataType = typeof(string);
                }
                else
                {
                    dc.DataType = typeof(decimal);
                }
                dc.ColumnName = item.ColumnCode;
                dc.Expression = Common.ConvertExpression(item.CalcExpr);
                result.Columns.Add(dc);
            }
            return result;
        }

        /// <summary>
        /// Runs the stored procedure named in SysReport.StoredProcedure for this report. Each
        /// dictParams entry becomes a procedure parameter, alongside FieldFilters, CurrentPage,
        /// PageSize, TempTable and the output TotalSize. When info is given, TotalSize must come
        /// back assigned and becomes the pager's record count. The shape of the returned DataSet
        /// decides what is returned and what goes to totalTable.
        /// </summary>
        public static DataTable GetReportData(string sysReportId, IWebPagerInfo info, string filter, Dictionary<string, object> dictParams, string tableStr, out DataTable totalTable)
        {
            string tempTable = tableStr;
            using (DbContext ctx = DbFactory.CreateContext())
            {
                //分页时只用存储过程，不用临时表
                if (info != null && info.GetPageSize() != int.MaxValue - 1)
                {
                    // A page size of int.MaxValue - 1 means one unpaged fetch, and only then is
                    // the caller's table name passed on. Any other page size, such as 20, sends
                    // TempTable as null.
                    tempTable = null;
                }
                if (!string.IsNullOrEmpty(tempTable))
                {
                    // Drops any user table that already exists under that name before the
                    // procedure runs.
                    ctx.Execute(string.Format("if object_id(N'{0}',N'U') is not null drop table {0}", tempTable));
                }
                var sql = "select StoredProcedure from SysReport where Id=@Id";
                var procName = Convert.ToString(ctx.GetScalar(sql, new[] { SqlParam("@Id", sysReportId) }));
                totalTable = null;
                DynReportStoredProc proc = new DynReportStoredProc(procName);
                // Single quotes are stripped from string values, so "O'Neil" is passed as "ONeil".
                // Non-string values pass through unchanged.
                foreach (var item in dictParams)
                {
                    var val = item.Value;
                    if (val != null && val is string)
                    {
                        val = (val as string).Replace("'", "");
                    }
                    proc.SetParamValue(item.Key, val);
                }
                proc.SetParamValue("FieldFilters", filter);
                int currentpage = 0;
                int pagesize = 0;
                if (info != null)
                {
                    // The pager's index is zero-based and the procedure's page is one-based, so
                    // ActiveIndex 2 becomes CurrentPage 3. Without a pager, both values stay 0.
                    currentpage = info.GetActiveIndex() + 1;
                    pagesize = info.GetPageSize();
                }
                proc.SetParamValue("CurrentPage", currentpage);
                proc.SetParamValue("PageSize", pagesize);
                proc.SetParamValue("TempTable", tempTable);
                // Seeded with 0 and read back as "@TotalSize" after execution.
                proc.SetParamValue("TotalSize", 0);
                DataSet result = ctx.GetProcDataSet(proc);
                if (info != null)
                {
                    var totalSize = proc.GetParamValue("@TotalSize");
                    // A DBNull here means the procedure left the output unassigned, and that is
                    // reported as an exception instead of a zero count.
                    if (totalSize.GetType().Name == "DBNull")
                    {
                        throw new Exception("存储过程未对TotalSize赋值。");
                    }
                    info.SetRecordCount(Convert.ToInt32(proc.GetParamValue("@TotalSize")));
                }
                // A lone result table with exactly one column is returned as null, meaning no
                // data; a lone table with more columns is the data itself.
                if (result.Tables.Count == 1)
                {
                    if (result.Tables[0].Columns.Count == 1)
                    {
                        return null;
                    }
                    else
                    {
                        return result.Tables[0];
                    }
                }
                else
                {
                    // With exactly two tables, the second becomes totalTable. With three or more,
                    // totalTable stays null and only the first table is returned.
                    if (result.Tables.Count == 2)
                    {
                        totalTable = result.Tables[1];
                    }
                    return result.Tables[0];
                }
            }
        }

        /// <summary>
        /// Returns an open reader on the caller's context, so the caller must read and close it
        /// while ctx is still alive. The query uses the same personal-else-shared fallback as
        /// GetCustomViewCols, narrowed by searchType, and also returns IsVisible and UserId.
        /// GetReportSetupList reads columns 0 to 7 by position and Scope by name, so the select
        /// order matters.
        /// </summary>
        public static IDataReader GetListByParamsD(DbContext ctx, string pageId, string branchRegionId = " ", string viewId = "0", string userId = null, string searchType = null)
        {
            StringBuilder select = new StringBuilder();
            select.Append(@"
                        IF EXISTS (select 1
	                        from SysReportColSetting a
	                        where UserId = @UserId and searchType=@SearchType and  a.SysReportId = @SysReportId  and a.ViewId=@ViewId AND a.Scope =0
                        )
                        BEGIN
	                        select a.ColName,a.DisplayIndex,a.IsPrintable,a.IsVisible,a.IsFrozen,a.Title,a.Width,a.Id,a.UserId,a.Scope
                            from SysReportColSetting a
	                        where UserId = @UserId and searchType=@SearchType and  a.SysReportId = @SysReportId  and a.ViewId=@ViewId AND a.Scope =0
	                        order by a.DisplayIndex asc 
                        END
                        ELSE
                        BEGIN
	                        select a.ColName,a.DisplayIndex,a.IsPrintable,a.IsVisible,a.IsFrozen,a.Title,a.Width,a.Id,a.UserId,a.Scope
                            from SysReportColSetting a
	                        where searchType=@SearchType AND Scope='1' and  a.SysReportId = @SysReportId and a.ViewId=@ViewId
	                        order by a.DisplayIndex asc 
                        END");
            return ctx.GetRecordReader(select.ToString(), new[] { SqlParam("@UserId", userId), SqlParam("@SearchType", searchType), SqlParam("@SysReportId", pageId), SqlParam("@ViewId", viewId) });
        }
        /// <summary>
        /// A single-query variant that returns only the user's own rows, also filtered by
        /// BranchRegionId, with no fallback to shared settings. It also leaves an open reader on
        /// the caller's context.
        /// </summary>
        public static IDataReader GetListByParamsD_Bak(DbContext ctx, string pageId, string branchRegionId = " ", string viewId = "0", string userId = null, string searchType = null)
        {
            var select = @" select a.ColName,
                                    a.DisplayIndex,a.IsPrintable,a.IsVisible,a.IsFrozen,
                                    a.Title,a.Width,a.Id
                                    from SysReportColSetting a
                                where 1=1 and UserId = @UserId and searchType=@SearchType ";
            select += @" and  a.SysReportId = @SysReportId and a.BranchRegionId=@BranchRegionId and a.ViewId=@ViewId ";
            select += @" order by a.DisplayIndex asc";
            return ctx.GetRecordReader(select, new[] { SqlParam("@UserId", userId), SqlParam("@SearchType", searchType), SqlParam("@SysReportId", pageId), SqlParam("@BranchRegionId", branchRegionId), SqlParam("@ViewId", viewId) });
        }
        /// <summary>
        /// Lists the displayed calculated columns with their expression and type, which
        /// FixCalcColumns uses.
        /// </summary>
        public static List<ReportSetup> GetReportCalcColumns(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                List<ReportSetup> dicConfig = new List<ReportSetup>();
                var sql = @"select ColumnCode,CalcExpr,DbType
                from SysReportSetup where SysReportId = @SysReportId and DisplayFlag = '1' and IsCalc=1";
                IDataReader reader = ctx.GetRecordReader(sql, new[] { SqlParam("@SysReportId", sysReportId) });
                while (reader.Read())
                {
                    dicConfig.Add(new ReportSetup() { ColumnCode = Common.VarToStr(reader[0]), CalcExpr = Common.VarToStr(reader[1]), DbType = Common.VarToStr(reader[2]) });
                }
                reader.Close();
                return dicConfig;
            }
        }
        /// <summary>
        /// Builds the visible column list for a report. The base rows come from SysReportSetup, and
        /// the column settings are then overlaid, matched by column name. frozeCols counts the
        /// matched settings marked frozen. Scope receives the scope of the settings rows read. The
        /// result is sorted by SortNo.
        /// </summary>
        public static List<ReportSetup> GetReportSetupList(string sysReportId, out int frozeCols, ref string Scope, string userId = null, string searchType = null, string viewId = "0")
        {
            frozeCols = 0;
            using (DbContext ctx = DbFactory.CreateContext())
            {
                List<ReportSetup> dicConfig = new List<ReportSetup>();
                var sql = @"select ColumnCode,ColumnHeader,Width,SortNo,ColumnHeaderCap2,
                  FormatString,GroupcolumnFlag,AggregateFunc,FooterText,DbType,isCalc,primaryKey,CondiInfo,printFlag,Color,Tip
                from SysReportSetup where SysReportId = @SysReportId and DisplayFlag = '1' ";
                IDataReader reader = ctx.GetRecordReader(sql, new[] { SqlParam("@SysReportId", sysReportId) });
                while (reader.Read())
                {
                    var propName = Common.VarToStr(reader[0]);
                    var propCap = Common.VarToStr(reader[1]);
                    // A column is kept if the adapter shows either its property name or its
                    // caption.
                    var visible = WebSoftGlobal.Adapter.GetPropVisible(propName, ActualPriceMappedPriceType.None) || WebSoftGlobal.Adapter.GetPropCapVisible(propCap);
                    if (visible) {
                        // A column mapped to a price type additionally needs the user's permission
                        // for that price type, so the adapter's visibility alone cannot keep it.
                        var ptype = WebSoftGlobal.Adapter.QueryPage_GetMappedPriceType(sysReportId, propName, propCap);
                        if (ptype != ActualPriceMappedPriceType.None)
                        {
                            visible = WebSoftGlobal.Adapter.GetUserPricePower(ptype);
                        }
                    }
                    if (visible)
                    {
                        dicConfig.Add(new ReportSetup()
                        {
                            ColumnCode = propName,
                            ColumnHeader = Common.VarToStr(reader[1]),
                            Width = Common.VarToStr(reader[2]),
                            SortNo = Common.VarToInt(reader[3]),
                            ColumnHeaderCap2 = Common.VarToStr(reader[4]),
                            FormatString = Common.VarToStr(reader[5]),
                            GroupcolumnFlag = Common.VarToBool(reader[6]),
                            AggregateFunc = Common.VarToStr(reader[7]),
                            FooterText = Common.VarToStr(reader[8]),
                            DbType = Common.VarToStr(reader[9]),
                            IsCalc = Common.VarToBool(reader[10]),
                            PrimaryKey = Common.VarToStr(reader[11]),
                            CondiInfo = Common.VarToStr(reader[12]),
                            DisplayFlag = true,
                            PrintFlag = Common.VarToBool(reader[13]),
                            DefaultColName = Common.VarToStr(reader[1]),
                            Color = Common.VarToStr(reader[14]),
                            Tip = Common.VarToStr(reader[15])
                        });
                    }
                }
                reader.Close();

                // The first reader has been closed before this second reader is opened on the same
                // context.
                reader = GetListByParamsD(ctx, sysReportId, WebSoftGlobal.Adapter.GetUserBranchId(), viewId, userId, searchType);
                while (reader.Read())
                {
                    var r_ColName = Common.VarToStr(reader[0]);
                    var r_SortNo = Common.VarToInt(reader[1]);
                    var r_IsPrintAble = Common.VarToBool(reader[2]);
                    var r_IsVisible = Common.VarToBool(reader[3]);
                    var r_IsFrozen = Common.VarToBool(reader[4]);
                    var r_Title = Common.VarToStr(reader[5]);
                    var r_Width = Common.VarToInt(reader[6]);
                    var r_Id = Common.VarToInt(reader[7]);
                    Scope = Common.VarToStr(reader["Scope"]);
                    // Names are compared case-insensitively. Settings rows with no matching
                    // visible column are ignored, so hidden or price-restricted columns cannot be
                    // restored by a saved setting.
                    var cfg = dicConfig.FirstOrDefault(t => t.ColumnCode.Equals(r_ColName, StringComparison.CurrentCultureIgnoreCase));
                    if (cfg != null)
                    {
                        // Guards against a null title so that Length below cannot throw.
                        if (r_Title == null)
                        {
                            r_Title = "";
                        }
                        // The width is widened so the title fits at 15 units per character. For
                        // example, a 6-character title with a stored width of 60 gives max(90, 60)
                        // = 90.
                        cfg.Width = Math.Max(15 * r_Title.Length, r_Width).ToString();
                        cfg.DisplayFlag = r_IsVisible;
                        cfg.PrintFlag = r_IsPrintAble;
                        cfg.SortNo = r_SortNo;
                        cfg.ColumnHeader = r_Title;
                        cfg.ColId = r_Id;
                        cfg.IsFrozen = r_IsFrozen;
                        if (r_IsFrozen)
                        {
                            frozeCols++;
                        }
                    }
                }
                reader.Close();
                // OrderBy is stable, so columns with equal SortNo keep their reading order.
                dicConfig = dicConfig.OrderBy(t => t.SortNo).ToList();
                return dicConfig;
            }
        }
        /// <summary>
        /// Calls GetReportSetupList with no user, no searchType and view "0", and discards the
        /// frozen count and scope. The null userId becomes '' through SqlParam, so normally the
        /// shared settings apply.
        /// </summary>
        public static List<ReportSetup> GetReportSetupList2(string sysReportId)
        {
            int frozeCols;
            string Scope = "";
            return GetReportSetupList(sysReportId, out frozeCols, ref Scope);
        }
        /// <summary>
        /// Chooses the initialization procedure from SysReport.isCustom: PReportCustomInit for
        /// custom reports, PReportInit otherwise.
        /// </summary>
        public static void InitReportSetup(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select isCustom from SysReport where id=@Id ";
                if (Common.VarToBool(ctx.GetScalar(sql, new[] { SqlParam("@Id", sysReportId) })))
                {
                    PReportCustomInit pc = new PReportCustomInit();
                    pc.ReportId = sysReportId;
                    ctx.ExecProc(pc);
                }
                else
                {
                    PReportInit p = new PReportInit();
                    p.ReportId = sysReportId;
                    ctx.ExecProc(p);
                }
            }
        }
        /// <summary>
        /// Runs PReportInit only when the report has no non-calculated setup row with an empty or
        /// null primaryKey. That holds when no such rows exist, or when every one of them has a
        /// key.
        /// </summary>
        public static void InitCustomReportSetup(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select count(1) from SysReportSetup where SysReportId=@SysReportId and iscalc = 0 and (primaryKey is  null or primaryKey ='') ";
                if (Common.VarToInt(ctx.GetScalar(sql, new[] { SqlParam("@SysReportId", sysReportId) })) == 0)
                {
                    PReportInit p = new PReportInit();
                    p.ReportId = sysReportId;
                    ctx.ExecProc(p);
                }
            }
        }
        /// <summary>
        /// Seeds conditions through PReportCondiInit only when the report has none, so existing
        /// conditions are never regenerated here.
        /// </summary>
        public static void InitReportCondi(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                var sql = "select count(1) from SysReportCondi where SysReportId=@SysReportId";
                if (Common.VarToInt(ctx.GetScalar(sql, new[] { SqlParam("@SysReportId", sysReportId) })) == 0)
                {
                    PReportCondiInit p = new PReportCondiInit();
                    p.ReportId = sysReportId;
                    ctx.ExecProc(p);
                }
            }
        }

        /// <summary>
        /// The DataTable produced by PReportRelationTable is kept after the context is disposed and
        /// then returned.
        /// </summary>
        public static DataTable InitReportRelationTable(string sysReportId)
        {
            DataTable dt;
            using (DbContext ctx = DbFactory.CreateContext())
            {
                PReportRelationTable p = new PReportRelationTable();
                p.ReportId = sysReportId;
                dt = ctx.GetProcDataTable(p);
            }
            return dt;
        }

        /// <summary>
        /// Executes the caller's SQL text and copies the reader's rows into a DataTable.
        /// </summary>
        public static DataTable GetCustomReportData(string sql)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                return DbUtil.ConvertTableFromReader(ctx.GetRecordReader(sql));
            }
        }
        /// <summary>
        /// Converts the scalar result of the caller's SQL to an int, so the statement should return
        /// a single count.
        /// </summary>
        public static int GetCustomReportCount(string sql)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                return Convert.ToInt32(ctx.GetScalar(sql));
            }
        }

        #region 删除临时表

        /// <summary>
        /// Drops the named user table if it exists. The name is formatted directly into the
        /// statement text.
        /// </summary>
        public static void DropTempTable(string table)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                ctx.Execute(string.Format("if object_id(N'{0}',N'U') is not null drop table {0}", table));
            }
        }
        #endregion
        /// <summary>
        /// Unlike GetReportSetupList, applies no visibility or permission filtering and no user
        /// settings. It returns every displayed setup ordered by SortNo, with only the fields
        /// SyncReportCondi needs.
        /// </summary>
        private static List<ReportSetup> GetAllReportSetups(string sysReportId)
        {
            using (DbContext ctx = DbFactory.CreateContext())
            {
                List<ReportSetup> result = new List<ReportSetup>();
                var sql = @"select ColumnCode,ColumnHeader,DbType,CondiInfo
                from SysReportSetup where SysReportId = @SysReportId and DisplayFlag = '1' order by SortNo";
                IDataReader reader = ctx.GetRecordReader(sql, new[] { SqlParam("@SysReportId", sysReportId) });
                while (reader.Read())
                {
                    result.Add(new ReportSetup() { ColumnCode = Common.VarToStr(reader[0]), ColumnHeader = Common.VarToStr(reader[1]), DbType = Common.VarToStr(reader[2]), CondiInfo = Common.VarToStr(reader[3]) });
                }
                reader.Close();
                return result;
            }
        }
        public static void SyncReportCondi(string sysReportId)
        {
            int frozeCols;
            string Scope = "";
            var setups = GetAllReportSetups(sysReportId);
            var condis = GetCondiItems(sysReportId, true);
            using (DbContext dbctx = DbFactory.CreateContext())
            {
                // Walks backwards, so removing an item from condis does not shift entries that
                // have not been visited yet. Only filter-field conditions are deleted, and only
                // when no setup header equals their ParamDesc.
                for (int i = condis.Count - 1; i >= 0; i--)
                {
                    var item = condis[i];
                    if (item.IsFilterField && !setups.Exists(m => m.ColumnHeader == item.ParamDesc))
                    {
                        dbctx.Execute("delete from SysReportCondi where Id=" + item.Id.ToString());
                        condis.Remove(item);
                    }
                }
                // New conditions are numbered after the remaining ones. With 5 left, the first
                // insert gets DisplayIndex 6.
                int count = condis.Count;
                foreach (var setup in setups)
                {
                    // A setup counts as covered if a condition uses its column code as ParamName.
                    var found = condis.Exists(a => a.ParamName == setup.ColumnCode);
                    // Failing that, it counts as covered if the condition's title (MapColumn if
                    // set, else ParamDesc) equals the header. When the title ends with '*', the
                    // header is instead tested with StartsWith against that full title text.
                    found = found || condis.Exists(m=>
                    {
                        var title = m.ParamDesc;
                        if (!string.IsNullOrEmpty(m.MapColumn))
                        {
                            title = m.MapColumn;
                        }
                        if (title.EndsWith("*"))
                        {
                            return setup.ColumnHeader.StartsWith(title);
                        }
                        return setup.ColumnHeader == title;
                    });
                    if (!found)
                    {
                        string info = setup.CondiInfo;

                        // A CondiInfo of "NONE" marks a column that must never get a condition; it
                        // is skipped before the DisplayIndex counter moves.
                        if (info == "NONE")
                        {
                            continue;
                        }
                        count++;
                        string condiType = "Text";

                        string paraminfo = null;
                        string defaultValue = null;

                        if (!string.IsNullOrEmpty(info))
                        {
                            // A CondiInfo starting with "Dict" yields a DropDown whose ParamInfo
                            // is the CondiInfo text itself.
                            if (info.StartsWith("Dict"))
                            {
                                condiType = "DropDown";
                                paraminfo = info;
                            }
                            else
                            {
                                // Other CondiInfo values become pick boxes only when the adapter's
                                // SetPickParam returns a non-empty ParamInfo. Otherwise the
                                // condition stays Text with a null ParamInfo.
                                var pp = WebSoftGlobal.Adapter.SetPickParam(info);
                                if (!string.IsNullOrEmpty(pp.ParamInfo))
                                {
                                    condiType = "PickBox";
                                    // These two pick sources allow multiple selection.
                                    if (info == "BranchCls" || info == "BranchRegion")
                                    {
                                        condiType = "MultiPickBox";
                                    }
                                    paraminfo = info;
                                }
                            }
                        }
                        else if (setup.DbType == "string")
                        {
                            condiType = "Text";
                        }
                        else if (setup.DbType == "date" || setup.DbType == "datetime")
                        {
                            // Date columns become a date range with a yyyy-MM-dd format and the
                            // default "SysBeginEnd".
                            condiType = "DateSpan";
                            paraminfo = "yyyy-MM-dd";
                            defaultValue = "SysBeginEnd";
                        }
                        else if (setup.DbType == "bool")
                        {
                            condiType = "Check";
                        }
                        else
                        {
                            // Any other DbType, including numeric ones, gets a numeric filter.
                            condiType = "FilterNum";
                        }
                        // Inserted rows are hidden (IsVisible 0) and marked as filter fields
                        // (IsFilterField 1), so a later sync can delete them again. Null ParamInfo
                        // and DefaultValue are stored as '' by SqlParam.
                        dbctx.Execute(@"insert into SysReportCondi (SysReportId,ParamName,ParamDesc,ParamType,ParamInfo,DefaultValue,DisplayIndex,IsVisible,IsFilterField) values (@SysReportId,@ParamName,@ParamDesc,@ParamType,@ParamInfo,@DefaultValue,@DisplayIndex,0,1)",
                            new[] { SqlParam("@SysReportId", sysReportId), SqlParam("@ParamName", setup.ColumnCode), SqlParam("@ParamDesc", setup.ColumnHeader), SqlParam("@ParamType", condiType), SqlParam("@ParamInfo", paraminfo), SqlParam("@DefaultValue", defaultValue), SqlParam("@DisplayIndex", count) });
                    }
                }
            }
        }


        /// <summary>
        /// Returns the options of one dictionary type, with columns renamed to Id and Name.
        /// </summary>
        public static DataTable GetCondiNewDropDownData(string DictType)
        {
            DataTable dt;
            using (DbContext ctx = DbFactory.CreateContext())
            {
                string sql = @"select OptionId as Id,OptionName as Name from DictTable where DictType=@DictType ";
                dt = DbUtil.ConvertTableFromReader(ctx.GetRecordReader(sql, new[] { SqlParam("@DictType", DictType) }));
            }
            return dt;
        }

    }
    /// <summary>
    /// Target type for the GraphConfig JSON deserialized in GetGraphConfig. Its property names are
    /// what Json.NET matches against the stored keys.
    /// </summary>
    public class ReportGraphConfig
    {
        public int GraphType { get; set; }
        public string Title { get; set; }
        public string ColumnX { get; set; }
        public string ColumnSeries { get; set; }
        public bool ColumnSwitch { get; set; }
    }
}
