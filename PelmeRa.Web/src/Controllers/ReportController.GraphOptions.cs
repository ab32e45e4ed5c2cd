/*
 * Turns a report's view table and saved graph settings into a chart options object for the client,
 * and deletes saved graphs. ExecShowGraph loads grid column captions and the report title, then
 * branches on GraphType: 2 builds a pie, 1 a line chart and 0 a column chart, and any other value
 * yields null. Every branch walks dtView row by row, builds one category label per row and fills
 * one decimal list per series column. Series names come from the view's CustomCaps text first,
 * then from the grid captions. DeleteGraph is a POST action that reads graphsId from a dynamic
 * payload and reports the outcome in an ObjResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll.NewReport;
using System.Web.Http;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {
        /// <summary>
        /// 显示图表
        /// </summary>
        /// <param name="dtView"></param>
        /// <param name="viewConfig"></param>
        /// <param name="config"></param>
        /// <param name="sysReportId"></param>
        /// <returns></returns>
        private object ExecShowGraph(DataTable dtView, ReportViewConfig viewConfig, ReportGraphConfig config, string sysReportId)
        {
            // The grid column list is used only to map series column names to their Caption and
            // Caption2 texts; it does not affect which rows or values are charted.
            List<GalvaVio.Web.Report.CGridViewColumn> listCols = Common.GenReportGrid(sysReportId, true, "", "", "0");
            SysReport sysreport = GetSysReportInfo(sysReportId);
            // ColumnSeries holds DataTable column names separated by ';'. Each name gets its own
            // value list at the same index, so "Sales;Cost" gives values[0] for Sales and
            // values[1] for Cost.
            string[] ColumnSeries = config.ColumnSeries.Split(';');
            List<List<decimal>> values = new List<List<decimal>>();
            foreach (var c in ColumnSeries)
            {
                values.Add(new List<decimal>());
            }
            // The pie branch fills categories but never emits it; only the line and column
            // branches put it on the x axis.
            var categories = new List<string>();
            if (config.GraphType == 2)
            {
                List<object> piePoints = new List<object>();
                foreach (DataRow drItem in dtView.Rows)
                {
                    // The label joins the row's values for every ColumnX column with a space. For
                    // example, ColumnX "A;B" with cells "North" and "East" gives "North East". A
                    // name missing from the table makes the row indexer throw.
                    string columnX = string.Join(" ", config.ColumnX.Split(';').ToList().Select(o => drItem[o].ToString()));
                    categories.Add(columnX);
                    for (int i = 0; i < ColumnSeries.Length; i++)
                    {
                        // Convert.ToDecimal on a DBNull cell throws InvalidCastException. Nothing
                        // here catches it, so one empty numeric cell makes the whole call fail.
                        values[i].Add(Convert.ToDecimal(drItem[ColumnSeries[i]]));
                    }
                    // Each pie point is a plain "label,value" string. The value is read from the
                    // column named by the whole ColumnSeries string, not by one of its split
                    // parts. A DBNull cell turns into "" and makes Convert.ToDecimal throw a
                    // FormatException.
                    piePoints.Add(string.Format("{0},{1}", columnX, Convert.ToDecimal(drItem[config.ColumnSeries].ToString())));
                }

                // The pie series name starts as the raw column name. It changes only when a
                // matching CustomCaps entry exists, or when there is no view config and the grid
                // has a column with that name.
                string dataName = config.ColumnSeries;
                if (viewConfig != null)
                {
                    if (viewConfig.CustomCaps != null)
                    {
                        // CustomCaps entries have the form "column=caption" and are separated by
                        // ';'. When several entries match, the last one wins. A matching entry
                        // without '=' throws IndexOutOfRangeException at [1].
                        foreach (string s in viewConfig.CustomCaps.Split(';'))
                        {
                            if (s.Split('=')[0] == config.ColumnSeries)
                            {
                                dataName = s.Split('=')[1];
                            }
                        }
                    }
                }
                else
                {
                    // This grid fallback runs only when viewConfig is null. A view config without
                    // a matching CustomCaps entry keeps the raw column name.
                    var col = listCols.Where(o => o.Name == dataName).FirstOrDefault();
                    if (col != null)
                    {
                        dataName = col.Caption;
                    }

                }
                // graphType is sent back with the options so the caller can tell which chart shape
                // it got. The title simply joins the report title and the graph title with no
                // separator. Credits are turned off, and the exporting and lang blocks set the
                // export width and the menu texts.
                return new
                {
                    graphType = config.GraphType,
                    options = new
                    {
                        lang = new
                        {
                            viewFullscreen = "全屏查看",
                            printChart = "打印图表",
                            downloadJPEG = "下载JPEG 图片",
                            downloadPDF = "下载PDF文档",
                            downloadPNG = "下载PNG 图片",
                            downloadSVG = "下载SVG 矢量图",
                            contextButtonTitle = "导出图片"
                        },
                        credits = new
                        {
                            href = "",
                            text = "",
                            enabled = false
                        },
                        title = new
                        {
                            text = sysreport.Title + config.Title
                        },
                        colors = new[]{
                            "#7cb5ec",
                            "#90ed7d",
                            "#f7a35c",
                            "#8085e9",
                            "#f15c80",
                            "#e4d354",
                            "#8085e8",
                            "#8d4653",
                            "#91e8e1"
                                },
                        tooltip = new
                        {
                            pointFormat = "{series.name}:<b>{point.percentage:.1f}%</b>"
                        },
                        exporting = new
                        {
                            width = 1200,
                            zoomType = true,
                            exportChartTitle = sysreport.Title + config.Title,
                            buttons = new
                            {
                                contextButton = new { }
                            }
                        },
                        plotOptions = new
                        {
                            pie = new
                            {
                                allowPointSelect = true,
                                dataLabels = new
                                {
                                    enabled = true,
                                    format = "<b>{point.name}</b>:{point.percentage:.1f} %"
                                },
                                showInLegend = true
                            }
                        },
                        series = new[]{
                            new{
                                // There is exactly one pie series. Slice shares and labels are
                                // percentages worked out from the point values.
                                type="pie",
                                name=dataName,
                                data=piePoints
                                }
                        }
                    }
                };
            }
            else if (config.GraphType == 1)
            {
                // Unlike the pie branch, custom names here are read whenever CustomCaps is
                // present. Dictionary.Add throws ArgumentException on a repeated column name, and
                // an entry without '=' throws IndexOutOfRangeException.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                if (viewConfig != null && viewConfig.CustomCaps != null)
                {
                    //获取自定义序列名称,这里只能设置自定义的序列不能设置X轴类目名称
                    foreach (string s in viewConfig.CustomCaps.Split(';'))
                    {
                        dict.Add(s.Split('=')[0], s.Split('=')[1]);
                    }
                }
                // Rows are taken in table order, so values[i][k] always lines up with
                // categories[k] on the x axis.
                foreach (DataRow dr in dtView.Rows)
                {
                    //处理显示貌似要一行的分类
                    string columnX = string.Join(" ", config.ColumnX.Split(';').ToList().Select(o => dr[o].ToString()));
                    // One category is added per row, with no de-duplication, so repeated labels
                    // show up as separate x positions.
                    categories.Add(columnX);
                    //处理比如统计年份 根据所有年份来列
                    for (int i = 0; i < ColumnSeries.Length; i++)
                    {
                        values[i].Add(Convert.ToDecimal(dr[ColumnSeries[i]]));
                    }
                }
                // Series are built in ColumnSeries order, which also sets the legend order and the
                // default colour order.
                var series = new List<Series>();
                for (int i = 0; i < ColumnSeries.Length; i++)
                {
                    string name = "";
                    // A custom caption wins. When the grid also knows the column, Caption2 is put
                    // in front of it, so Caption2 "Q1" and custom "Revenue" give "Q1-Revenue".
                    if (dict.Keys.Contains(ColumnSeries[i]))
                    {
                        var col = listCols.Where(o => o.Name == ColumnSeries[i]).FirstOrDefault();
                        if (col == null)
                        {
                            name = dict[ColumnSeries[i]].ToString();
                        }
                        else
                        {
                            name = col.Caption2 + "-" + dict[ColumnSeries[i]].ToString();
                        }
                    }
                    else
                    {
                        // Without a custom caption, a column the grid does not know gets an empty
                        // name. Otherwise the name is "Caption2-Caption", or just Caption when
                        // Caption2 is empty.
                        var col = listCols.Where(o => o.Name == ColumnSeries[i]).FirstOrDefault();
                        if (col == null)
                        {
                            name = "";
                        }
                        else if (!string.IsNullOrEmpty(col.Caption2))
                            name = col.Caption2 + "-" + col.Caption;
                        else
                            name = col.Caption;

                    }
                    // Each Series takes the whole decimal list for its column as data, one entry
                    // per row.
                    series.Add(new Series()
                    {
                        name = name,
                        data = values[i]
                    });
                }

                // Line chart options turn on data labels and put the legend on the right in a
                // vertical layout. The y axis title is blanked so that no default axis caption
                // appears.
                return new
                {
                    graphType = config.GraphType,
                    options = new
                    {
                        lang = new
                        {
                            viewFullscreen = "全屏查看",
                            printChart = "打印图表",
                            downloadJPEG = "下载JPEG 图片",
                            downloadPDF = "下载PDF文档",
                            downloadPNG = "下载PNG 图片",
                            downloadSVG = "下载SVG 矢量图",
                            contextButtonTitle = "导出图片"
                        },
                        chart = new
                        {
                            type = "line"//line,column
                        },
                        exporting = new
                        {
                            width = 1200,
                            zoomType = true,
                            exportChartTitle = sysreport.Title + config.Title,
                            buttons = new
                            {
                                contextButton = new { }
                            }
                        },
                        title = new
                        {
                            text = sysreport.Title + config.Title
                        },
                        xAxis = new
                        {
                            categories = categories
                        },
                        yAxis = new
                        {
                            title = new
                            {
                                text = ""
                            }
                        },
                        legend = new
                        {
                            align = "right",
                            layout = "vertical",
                            verticalAlign = "middle"
                        },
                        plotOptions = new
                        {
                            line = new
                            {
                                dataLabels = new
                                {
                                    enabled = true
                                },
                                enableMouseTracking = true
                            }
                        },
                        series = series
                    }
                };

            }

            else if (config.GraphType == 0)
            {
                // This block repeats the line branch's caption parsing, row walk and series
                // naming. It differs only in the options it returns, so any change to naming or
                // parsing must be made in both branches.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                if (viewConfig != null && viewConfig.CustomCaps != null)
                {
                    //获取自定义序列名称,这里只能设置自定义的序列不能设置X轴类目名称
                    foreach (string s in viewConfig.CustomCaps.Split(';'))
                    {
                        dict.Add(s.Split('=')[0], s.Split('=')[1]);
                    }
                }
                // The row walk matches the line branch: one category per row and one value per
                // series column, kept at the same index.
                foreach (DataRow dr in dtView.Rows)
                {
                    //处理显示貌似要一行的分类
                    string columnX = string.Join(" ", config.ColumnX.Split(';').ToList().Select(o => dr[o].ToString()));
                    categories.Add(columnX);
                    //处理比如统计年份 根据所有年份来列
                    for (int i = 0; i < ColumnSeries.Length; i++)
                    {
                        values[i].Add(Convert.ToDecimal(dr[ColumnSeries[i]]));
                    }

                }
                // Series naming follows the same order of rules as the line branch: custom
                // caption, with Caption2 in front when known, then the grid captions, then an
                // empty name.
                var series = new List<Series>();
                for (int i = 0; i < ColumnSeries.Length; i++)
                {
                    string name = "";
                    if (dict.Keys.Contains(ColumnSeries[i]))
                    {
                        var col = listCols.Where(o => o.Name == ColumnSeries[i]).FirstOrDefault();
                        if (col == null)
                        {
                            name = dict[ColumnSeries[i]].ToString();
                        }
                        else
                        {
                            name = col.Caption2 + "-" + dict[ColumnSeries[i]].ToString();
                        }
                    }
                    else
                    {
                        var col = listCols.Where(o => o.Name == ColumnSeries[i]).FirstOrDefault();
                        if (col == null)
                        {
                            name = "";
                        }
                        else if (!string.IsNullOrEmpty(col.Caption2))
                            name = col.Caption2 + "-" + col.Caption;
                        else
                            name = col.Caption;

                    }
                    series.Add(new Series()
                    {
                        name = name,
                        data = values[i]
                    });
                }
                // The column chart rotates x labels by 45 degrees so long joined labels fit. It
                // pins the y axis at 0 and fixes each bar at 25 pixels wide. It also reuses the
                // pie branch's nine-colour palette.
                return new
                {
                    graphType = config.GraphType,
                    options = new
                    {
                        lang = new
                        {
                            viewFullscreen = "全屏查看",
                            printChart = "打印图表",
                            downloadJPEG = "下载JPEG 图片",
                            downloadPDF = "下载PDF文档",
                            downloadPNG = "下载PNG 图片",
                            downloadSVG = "下载SVG 矢量图",
                            contextButtonTitle = "导出图片"
                        },
                        chart = new
                        {
                            type = "column"//line,column
                        },
                        title = new
                        {
                            text = sysreport.Title + config.Title
                        },
                        exporting = new
                        {
                            width = 1200,
                            zoomType = true,
                            exportChartTitle = sysreport.Title + config.Title,
                            buttons = new
                            {
                                contextButton = new { }
                            }
                        },
                        xAxis = new
                        {
                            categories = categories,
                            labels = new
                            {
                                rotation = 45
                            }
                        },
                        yAxis = new
                        {
                            min = 0,
                            title = new
                            {
                                text = ""
                            }
                        },
                        colors = new[]{
                            "#7cb5ec",
                            "#90ed7d",
                            "#f7a35c",
                            "#8085e9",
                            "#f15c80",
                            "#e4d354",
                            "#8085e8",
                            "#8d4653",
                            "#91e8e1"
                                },
                        legend = new
                        {
                            align = "right",
                            layout = "vertical",
                            verticalAlign = "middle"
                        },
                        plotOptions = new
                        {
                            column = new
                            {
                                pointWidth = 25
                            }
                        },
                        series = series
                    }
                };
            }
            // Any GraphType other than 0, 1 or 2 falls through to null, so the caller must handle
            // a missing chart.
            return null;
        }
        /// <summary>
        /// 删除趋势图
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult DeleteGraph(dynamic obj)
        {
            // Status is set only inside the try block, so a payload without graphsId returns the
            // ObjResult exactly as it was constructed.
            ObjResult result = new ObjResult();
            try
            {
                // obj is dynamic, so member access is bound at run time. A payload shape that
                // cannot be bound throws a binder exception, which the catch below turns into
                // Status 0.
                if (obj.graphsId != null)
                {
                    // An empty id skips the delete but still falls through to Status 1, so the
                    // caller sees success.
                    if (!string.IsNullOrEmpty(obj.graphsId.ToString()))
                    {
                        // The id is passed to the graph business layer as a string. Any exception
                        // from the delete skips the Status 1 line below.
                        SysReportGraphBiz.Proxy.Delete(obj.graphsId.ToString());

                    }
                    result.Status = 1;
                }
            }
            catch (Exception ex)
            {
                // Every exception is caught here and sent back as Status 0 with its message, so
                // this action reports failure in the result body rather than by throwing.
                result.Status = 0;
                result.Msg = ex.Message;
            }
            return result;
        }

    }
}
