/*
 * Builds an Excel download from a dynamic request object by reading an optional Title, Data rows,
 * TotalData, Column definitions and Condin query text, each left at a default when absent. Rows
 * and columns are deserialized from JSON, and only the first TotalData element becomes a totals
 * table. All of these, plus the session user's name, go to the exporter, and its stream is
 * returned as an attachment response.
 */
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class AutoPurchaseController : BasePageController
    {
        /// <summary>
        /// 导出excel表格
        /// </summary>
        public HttpResponseMessage ExportExcelDetail(dynamic obj)
        {
            // Without a Title, both the sheet title and the file name use "_", giving "_.xlsx".
            string title = "_";
            if (obj.Title != null)
                title = obj.Title;

            ExcelExporter exp = new ExcelExporter();
            DataTable data = null;
            if (obj.Data != null)
            {
                // Null JSON values are skipped while the rows are read into a DataTable; without
                // Data the table stays null and is still passed on.
                data = JsonConvert.DeserializeObject(obj.Data.ToString(), typeof(DataTable), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
            DataTable totalData = null;
            if (obj.TotalData != null)
            {
                // When TotalData is an empty container, First is null and no totals table is
                // built.
                if (((JContainer)(obj.TotalData)).First != null)
                {
                    totalData = exp.EntityToDataTable(((JContainer)(obj.TotalData)).First);
                }
            }

            List<ExportColumn> exportColumns = null;
            if (obj.Column != null)
            {
                exportColumns = JsonConvert.DeserializeObject<List<ExportColumn>>(obj.Column.ToString());
            }

            string condinStr = "";
            if (obj.Condin != null)
            {
                condinStr = BaseUtil.VarToStr(obj.Condin);
            }

            MemoryStream ms = exp.GetExcelStream(data, exportColumns, new ExcelFormat() { TotalData = totalData, Title = title, OperName = Sess.User.Name, AppendIndex = true, QueryParamStr = condinStr });
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(ms);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ms-excel");
            // The title is URL-encoded as UTF-8, so the title "A B" becomes the file name
            // "A+B.xlsx".
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = HttpUtility.UrlEncode(title + ".xlsx", System.Text.Encoding.UTF8)//如果中文存在文件名乱码，需要进行此编码转换
            };
            return result;
        }
    }
}
