/*
 * Serves the report page's grid and chart requests. It saves a column's dragged width and layout,
 * reads and saves print modes, and builds chart data. SetColumnWidth inserts or updates one column
 * setting and reports the outcome through ObjResult.Status. GetGraphBaseData first stores the
 * report, view and graph ids on the controller, then reads the lazily cached GraphConfig,
 * SysReportGraph, ColumnsX and ColumnsY properties. Those properties depend on the ids and on each
 * other: GraphConfig reads SysReportGraph, whose default value reads ColumnsX.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.NewReport;
using GalvaVio.Web;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using log4net;
using log4net.Config;
using System.Data;
namespace PelmeRa.Web.Controllers
{
    /// <summary>
    /// Report 摘要说明
    /// </summary>
    public partial class ReportController : Controllers.Page.BasePageController
    {
        /// <summary>
        /// ajax 保存拖拉大小之后的宽度
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult SetColumnWidth(dynamic obj)
        {
            ObjResult result = new ObjResult();

            if (obj != null) {

                try
                {

                    // The column arrives as JSON text in obj.column; malformed JSON throws and
                    // lands in the catch, giving Status 0.
                    SysReportColSetting column = JsonConvert.DeserializeObject<SysReportColSetting>(obj.column.ToString());

                    // A null or empty viewId becomes 0. Any other viewId that is not a whole number
                    // makes int.Parse throw, and the catch below reports the parameter error.
                    string viewIdText = obj.viewId?.Value?.ToString();
                    int viewId = int.Parse(string.IsNullOrWhiteSpace(viewIdText) ? "0" : viewIdText);

                    // The page name is stored as SysReportId, so each setting is keyed by page,
                    // view and the user's operating branch.
                    string pageName = obj.pageName.Value;
                    column.SysReportId = pageName;
                    column.ViewId = viewId;
                    column.BranchRegionId = user.OperBranchId;
                    // A positive Id means the row already exists. With a real view it is updated
                    // as a whole entity; the default view (viewId 0) goes through
                    // UpdateReportColSetting, which also receives the user's ID and an empty
                    // string. An Id of 0 or less inserts a new row.
                    if (column.Id > 0)
                    {
                        if (viewId > 0)
                        {
                            SysReportColSettingBiz.Proxy.Update(column);
                        }
                        else
                        {
                            SysReportColSettingBiz.Proxy.UpdateReportColSetting(column.SysReportId, column.ViewId, column.ColName, column.DisplayIndex, column.IsVisible, column.IsFrozen, column.Title, column.Width, column.Id, column.IsPrintable, column.BranchRegionId,user.ID,"",column.Scope);
                        }


                    }
                    else
                    {
                        SysReportColSettingBiz.Proxy.Insert(column);
                    }
                    result.Status = 1;

                }
                catch
                {
                    // Any exception from parsing or saving ends here with the same message as null
                    // input, so the caller cannot tell the two apart.
                    result.Status = 0;
                    result.Msg = "参数有误";
                   
                }
                
            }
            else {

                        result.Status = 0;
                        result.Msg = "参数有误";
                   
            }

            return result;
        }




        #region Print Template
        /// <summary>
        /// 获取租赁印打印模板类型
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <param name="viewId"></param>
        /// <returns></returns>
        public string GetPrintMode(string sysReportId,string viewId)
        {
            // Delegates entirely to PrintTemplateBiz; viewId stays a string here, while
            // SavePrintMode takes an int.
            return PrintTemplateBiz.Proxy.GetPrintMode(sysReportId, viewId);
           
        }
        /// <summary>
        /// 保存打印模板
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <param name="viewId"></param>
        /// <param name="printMode"></param>
        /// <param name="IsExistPrintMode"></param>
        /// <returns></returns>
        public int SavePrintMode(string sysReportId, int viewId, string printMode, bool IsExistPrintMode)
        { 
            // The caller supplies IsExistPrintMode, and nothing here checks it against
            // GetPrintMode; the int result is returned unchanged.
            return PrintTemplateBiz.Proxy.SavePrintMode(sysReportId, viewId, printMode, IsExistPrintMode);
        }
        #endregion


        #region Report Graph


        /// <summary>
        /// 获取表格图表数据集，并进行相关数据的组装
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <param name="viewId"></param>
        /// <returns></returns>
        public DataTable GetReportGraphs(string sysReportId, string viewId)
        {

            // Unlike GetGraphBaseData, this sets no controller state and builds nothing from the
            // cached properties.
            return ReportDataUtil.GetReportGraphs(sysReportId, viewId);
        }
        
        /// <summary>
        /// 获取图表基本信息
        /// </summary>
        /// <param name="sysReportId"></param>
        /// <param name="viewId"></param>
        /// <param name="sysReportGraphId"></param>
        /// <returns></returns>
        public object GetGraphBaseData(string sysReportId, string viewId, string sysReportGraphId)
        {
            // Set these ids before reading any property below. Each property caches its first
            // non-null result in a backing field and never recomputes it for this controller
            // instance.
            this.SysReportID = sysReportId;
            this.SysReportViewId = viewId;
            this.SysReportGraphId = sysReportGraphId;
            return new
            {
                GraphConfig = this.GraphConfig,
                SysReportGraph = this.SysReportGraph,
                ColumnsX = this.ColumnsX,
                ColumnsY = this.ColumnsY,
                ColumnsSeries = this.ColumnsX,

            };

            
        }

        /// <summary>
        /// 图表配置，如果系统图表标识有效自然是从数据库加载，否则返回相应的默认图表类型
        /// </summary>
        private GalvaVio.Web.ReportGraphConfig GraphConfig
        {
            get
            {
                // The default branch runs only when SysReportGraph is null. With an empty graph
                // id, SysReportGraph returns a default entity, and its serialized config is
                // deserialized here instead.
                if (this._grapConfig == null)
                {
                    if (this.SysReportGraph != null)
                    {
                        this._grapConfig = JsonConvert.DeserializeObject<GalvaVio.Web.ReportGraphConfig>(this.SysReportGraph.GraphConfig);
                    }
                    else 
                    {
                            this._grapConfig = new GalvaVio.Web.ReportGraphConfig();

                    }



                }

                return _grapConfig;
            }
        }



        /// <summary>
        /// 图表实体
        /// </summary>
        private PelmeRa.Model.SysReportGraph SysReportGraph
        {
            get
            {
                if (this._sysReportGraph == null)
                {
                    // With no graph id, a new default entity is built on every read and never
                    // stored, so each read reads ColumnsX again. The default X column is the first
                    // X column's code, or empty when ColumnsX is null.
                    if (string.IsNullOrEmpty(this.SysReportGraphId))
                    {
                        return new PelmeRa.Model.SysReportGraph()
                        {
                            GraphName = "",
                            SysReportId = this.SysReportID,
                            SysReportViewId = BaseUtil.VarToInt(this.SysReportViewId),
                            GraphConfig = JsonConvert.SerializeObject(new GalvaVio.Web.ReportGraphConfig()
                            {
                                GraphType = 0,
                                Title = "",
                                ColumnX = this.ColumnsX == null ? "" : this.ColumnsX[0].ColumnCode,
                                ColumnSeries = "",
                                ColumnSwitch = false,
                            })
                        };

                    }
                    else
                    {
                        // Only a loaded entity is cached, so later reads skip the business-layer
                        // call.
                        this._sysReportGraph = SysReportGraphBiz.Proxy.Load(this.SysReportGraphId);
                    }
                }

                return this._sysReportGraph;

            }
        }


        



        /// <summary>
        /// Y轴列，此处需要合并主表和子查询表相关列信息
        /// </summary>
        private List<PelmeRa.Model.SysReportSetup> ColumnsY
        {
            get {

                if (this._columnsy == null)
                {
                    var allColumns = new List<SysReportSetup>();
                    // Loads every setup row for the report, then maps the list. ColumnsX runs the
                    // same query separately.
                    allColumns = SysReportSetupBiz.Proxy.ListByParams(new EntityParams() { SqlFilter = " SysReportID=" + SqlUtil.GetSQLValue(this.SysReportID) });

                    allColumns = getMappedPriceReportSetupList(allColumns);

                    // A view config counts as configured when Columns is anything but an empty
                    // string, including null. Without a config, only the default view (id 0) gets
                    // a fallback list; any other view leaves the result null.
                    if (this.ViewConfig != null && this.ViewConfig.Columns != "")
                    {
                        if (string.IsNullOrEmpty(this.ViewConfig.ColumnStats))
                        {
                            // Returning here leaves _columnsy null, so the next read queries the
                            // database again.
                            return this._columnsy;
                        }
                        //此处统计字段类型是COUNT的列，是不应该出作为y轴的，应该作为x
                        string[] viewColumns = this.ViewConfig.ColumnStats.ToLower().Split(';');
                        List<string> viewColumnsNew = new List<string>();
                        // Each ColumnStats entry has the form code=stat and must contain '=', or
                        // Substring throws. After lowercasing, 'Amount=Sum' leaves 'amount' in
                        // viewColumns and 'sum' in caps.
                        for (int i = 0; i < viewColumns.Length; i++)
                        {
                            string caps = viewColumns[i].Substring(viewColumns[i].IndexOf("=") + 1);
                            viewColumns[i] = viewColumns[i].Substring(0, viewColumns[i].IndexOf("="));

                            if (caps == "COUNT")
                            {
                                //需要删除的统计列
                                viewColumnsNew.Add(viewColumns[i]);
                            }
                        }
                        // && binds tighter than ||. A column therefore qualifies when it is a
                        // listed stat column of DbType decimal, or when it is in viewColumnsNew,
                        // whatever its type.
                        this._columnsy = allColumns.FindAll(r => viewColumns.Contains(r.ColumnCode.ToLower()) && r.DbType == "decimal" || viewColumnsNew.Contains(r.ColumnCode.ToLower()));

                        //对列明进行替换
                        if (this.ViewConfig != null && this.ViewConfig.CustomCaps != null)
                        {
                            // CustomCaps entries have the form code=caption. The whole string is
                            // lowercased before splitting, so codes match ColumnCode
                            // case-insensitively and the applied caption is lowercased:
                            // 'Amount=Total' sets the header to 'total'. This changes ColumnHeader
                            // on the loaded objects themselves.
                            string[] cc = (this.ViewConfig.CustomCaps.ToLower().Split(';'));
                            for (int i = 0; i < cc.Length; i++)
                            {
                                string col = cc[i];
                                var c = this._columnsy.FirstOrDefault(r => r.ColumnCode.ToLower() == (col.Split('=')[0]));
                                if (c != null)
                                {
                                    c.ColumnHeader = col.Split('=')[1];
                                }
                            }
                        }
                    }
                    else if (BaseUtil.VarToInt(this.SysReportViewId) == 0)//如果在默认视图中展现，只获取部分列，带有统计字段的
                    {
                        // The default view charts only visible columns of DbType decimal as Y
                        // values.
                        this._columnsy = allColumns.FindAll(r => r.DisplayFlag == true && r.DbType == "decimal");
                    }
                }
                return this._columnsy;
            }
        }

        /// <summary>
        /// X轴列，此处需要合并主表和子查询表相关列信息
        /// </summary>
        private List<PelmeRa.Model.SysReportSetup> ColumnsX
        {
            get
            {
                if (this._columnsx == null)
                {
                    var allColumns = new List<SysReportSetup>();

                    // Same query and mapping as ColumnsY, run again for the X axis.
                    allColumns = SysReportSetupBiz.Proxy.ListByParams(new EntityParams() { SqlFilter = " SysReportID=" + SqlUtil.GetSQLValue(this.SysReportID) });
                    allColumns = getMappedPriceReportSetupList(allColumns);

                    if (this.ViewConfig != null && this.ViewConfig.Columns != "")
                    {
                        if (string.IsNullOrEmpty(this.ViewConfig.Groups))
                        {
                            // An empty Groups leaves _columnsx null, so each read queries again
                            // and a default SysReportGraph gets an empty ColumnX.
                            return this._columnsx;
                        }
                        string[] viewColumns = this.ViewConfig.Groups.ToLower().Split(';');
                        // Each Groups entry must contain '='. Only the part before it is kept, so
                        // 'Region=1' becomes 'region'.
                        for (int i = 0; i < viewColumns.Length; i++)
                        {
                            viewColumns[i] = viewColumns[i].Substring(0, viewColumns[i].IndexOf("="));
                        }

                        // Grouped columns qualify regardless of DbType, unlike the decimal rule
                        // for the Y axis.
                        this._columnsx = allColumns.FindAll(r => viewColumns.Contains(r.ColumnCode.ToLower()));

                        //对列明进行替换
                        if (this.ViewConfig != null && this.ViewConfig.CustomCaps != null)
                        {
                            // Captions are replaced the same way as for ColumnsY, lowercased text
                            // included.
                            string[] cc = (this.ViewConfig.CustomCaps.ToLower().Split(';'));
                            for (int i = 0; i < cc.Length; i++)
                            {
                                string col = cc[i];
                                var c = this._columnsx.FirstOrDefault(r => r.ColumnCode.ToLower() == (col.Split('=')[0]));
                                if (c != null)
                                {
                                    c.ColumnHeader = col.Split('=')[1];
                                }
                            }
                        }
                    }
                    else if (BaseUtil.VarToInt(this.SysReportViewId) == 0)//如果在默认视图中展现，只获取部分列
                    {
                        // The default view offers every visible column as an X-axis choice.
                        this._columnsx = allColumns.FindAll(r => r.DisplayFlag == true);
                    }
                }

                return this._columnsx;
            }
        }

        #endregion
    }
}
