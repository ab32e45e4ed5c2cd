/*
 * Handles a POST that exports a report as a downloadable spreadsheet. It gathers the report rows,
 * columns and totals, parses the optional query conditions and strips punctuation from the report
 * title. It then builds the workbook in an exporter. The workbook is written to the HTTP response
 * through a push stream, so the bytes are produced when the response body is sent. The cleaned
 * title is both the sheet heading and the download file name.
 */
using Aspose.Cells;
using ElleRio;
using TellaVan.Model;
using PelmeRa.Model;
using PelmeRa.Model.Report;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using GalvaVio.Web;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Net;
using VellaVio.Web;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

namespace PelmeRa.Web.Controllers
{
    /// <summary>
    /// 报表管理
    /// </summary>
    public partial class ReportController : BasePageController
    {
        /// <summary>
        /// 报表导出
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object ExportReportData(dynamic obj)
        {

            // obj must carry QueryParam and Condi.SysReportId, and may carry PrintIndex;
            // GetAllData supplies both the rows and the column definitions used below.
            ExportData exportData = this.GetAllData(obj);

            var reportData = exportData.ReportData;

            // A null DataList is only logged here; it is still passed on to the exporter.
            if (reportData.DataList == null)
                LogConfig.LogHelper.SetDebugLogAsync("报表数据获取完成:无数据");
            else
                LogConfig.LogHelper.SetDebugLogAsync("报表数据获取完成:获取数据行为：" + reportData.DataList.Rows.Count);


            List<ReportCondiItem> listCondi = null;
            // Conditions arrive as JSON text; when absent, listCondi stays null and is handed to
            // GetEncodedCondis as null.
            if (obj.QueryParam.Condi != null)

                listCondi = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReportCondiItem>>(obj.QueryParam.Condi.ToString());

            var listColumns = exportData.Columns;


            SysReport sysReport = this.GetSysReportInfo(obj.Condi.SysReportId.ToString());

            // Removes spaces, brackets and common ASCII and full-width punctuation, so
            // "Sales-Report (2)" becomes "SalesReport2".
            sysReport.Title = Regex.Replace(sysReport.Title, "[ \\[ \\] \\^ / \\-_*×――(^)|'$%~!@#$…&%￥—+=<>《》!！??？:：•`·、。，；,.;\"‘’“”-]", "");

            // Row numbering is on unless the client sends PrintIndex.
            bool appendIndex = obj.PrintIndex != null ? (bool)obj.PrintIndex.Value : true;


            using (ExcelExporter2 execl = new ExcelExporter2())
            {
                //判断是否带查询条件
                var queryparamStr = GetEncodedCondis(listCondi);

                LogConfig.LogHelper.SetDebugLogAsync("报表开始转换execl文件流");
                // Builds the workbook from the rows, columns and totals, adding the session user's
                // name, the encoded conditions and export info.
                execl.ExcelStream(reportData.DataList,
                                     listColumns,
                                     new ExcelFormat()
                                     {
                                         Title = sysReport.Title,
                                         OperName = Sess.User.Name,
                                         AppendIndex = appendIndex,
                                         QueryParamStr = queryparamStr,
                                         TotalData = reportData.TotalData,
                                         AppendExportInfo = true
                                     },
                                     false,
                                     65535);

                LogConfig.LogHelper.SetDebugLogAsync("报表转换execl文件流完成");


                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
                // The delegate runs while the response body is written; finally closes
                // outputStream so the client sees the content end even if GetStream throws.
                result.Content = new PushStreamContent((System.IO.Stream outputStream, HttpContent content, TransportContext context) =>
                {
                    try
                    {
                        LogConfig.LogHelper.SetDebugLogAsync("报表转换保存文件流");
                        execl.GetStream(outputStream);

                        LogConfig.LogHelper.SetDebugLogAsync("报表转换保存文件流完成");

                    }
                    finally
                    {
                        outputStream.Close();
                    }
                });
                result.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                // The file name is URL-encoded so non-ASCII titles fit in the header; the
                // extension is always .xlsx.
                result.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment") { FileName = HttpUtility.UrlEncode(sysReport.Title + ".xlsx") };

                return result;
            }


        }
    }
}
