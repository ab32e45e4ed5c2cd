/*
 * Two POST endpoints for report charts. SaveGraph deserializes a chart definition from JSON,
 * updates it when its Id is positive and inserts it otherwise, then returns the Id.
 * ExecReportGraph stores the request's condition in instance state and flags it changed, runs
 * InitDynParams, then loads the chart config and, when a view Id is given, the view config. It
 * fetches a DataTable from that view or from the full item set and hands it to ExecShowGraph.
 * Problems come back as an ObjResult with Status 0 and a user-facing message rather than as
 * exceptions.
 */
using System;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa.Bll.NewReport;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using LanteTec.Bll;
using Newtonsoft.Json;
using Type = System.Type;
using System.Data;
using System.Web.Http;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        [System.Web.Http.HttpPost]
        public dynamic SaveGraph(dynamic obj)
        {
            // The JSON text arrives as a string inside the SysReportGraph property of the posted
            // object.
            SysReportGraph graph = (SysReportGraph)JsonConvert.DeserializeObject<SysReportGraph>(obj.SysReportGraph.Value);
            if (graph.Id > 0)
            {
                SysReportGraphBiz.Proxy.Update(graph);
            }
            else
            {
                SysReportGraphBiz.Proxy.Insert(graph);
            }
            // graph.Id is read after the save, so any Id the insert writes back onto the object is
            // the one returned.
            int newGraphId = graph.Id;
            return new NewGraphIdResult<int>(newGraphId);
        }

        [System.Web.Http.HttpPost]
        public dynamic ExecReportGraph(dynamic paramData)
        {
            int viewId = Convert.ToInt32(paramData.viewId.Value);
            int graphId = Convert.ToInt32(paramData.graphId.Value);
            string sysReportId = paramData.sysReportId.Value;
            // The condition is held in instance state and marked changed before InitDynParams and
            // the data fetches below run.
            param = paramData.condition;
            this.conditionIsChange = true;

            ObjResult result = new ObjResult { Status = 1 };

            // If initialization fails, the result still carries Status 1 and no data.
            if (!InitDynParams())
            {
                return result;
            }

            ReportViewConfig viewConfig = null;
            // A viewId of 0 means no view, so data comes from RetrieveEntireItems instead.
            if (viewId != 0)
            {
                viewConfig = ReportDataUtil.GetViewConfig(viewId);
            }
            ReportGraphConfig graphConfig = ReportDataUtil.GetGraphConfig(graphId);
            if (graphConfig != null)
            {
                DataTable dataView = null;
                if (viewConfig != null)
                {
                    int rows;
                    dataView = this.GetViewTable(viewConfig, true, out rows, sysReportId) as DataTable;
                }
                else
                {
                    dynamic result_DataView = this.RetrieveEntireItems(true, sysReportId);
                    if (result_DataView is DataTable)
                    {
                        dataView = result_DataView as DataTable;
                        // An empty table, or "-1" in the first cell of the first row, is treated
                        // as no data.
                        if (dataView.Rows.Count == 0 || dataView.Rows[0][0].ToString() == "-1")
                        {
                            dataView = null;
                        }
                    }
                    else
                    {
                        dataView = null;
                    }
                }

                if (dataView == null)
                {
                    result.Status = 0;
                    result.Msg = "没有用于展示的数据";
                    result.Data = "";
                    return result;
                }
                try
                {
                    var showData = ExecShowGraph(dataView, viewConfig, graphConfig, sysReportId);
        
                    result.Status = 1;
                    result.Msg = "";
                    result.Data = showData;
                }
                catch (Exception ex)
                {
                    result.Status = 0;
                    result.Msg = "图表配置与视图配置不匹配，请重新编辑图表。";
                    result.Data = "";
                }
            }
            else
            {
                result.Status = 0;
                result.Msg = "没能找到对应的图表配置，可能已经被删除，请刷新页面再试。";
                result.Data = "";
                return result;
            }

            return result;
        }
    }
}
