/*
 * Turns an export request into a downloadable Excel file. The optional fields Data, TotalData,
 * Column, Condin and Title are converted into a row table, a totals table, a column list and
 * strings. ExcelExporter.GetExcelStream combines these with the current user's name and a serial
 * column. The stream it returns is sent back as an attachment named after the title.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class ListPageController<T> : ListPageController
        where T : Entity
    {
        /// <summary>
        ///     导出Excel明细
        /// </summary>
        /// <param name="obj"></param>
        public HttpResponseMessage ExportExcelDetail(dynamic obj)
        {
            // Falls back to "_" when no title is sent, so the file is then named "_.xlsx".
            var title = "_";
            if (obj.Title != null) title = (string)obj.Title;
            var exporter = new ExcelExporter();

            //得到详情类型
            var prop = typeof(T).GetProperties().Where(a => a.Name == "Details")
                .FirstOrDefault()
                .PropertyType;

            //列表数据
            DataTable tb = null;
            if (obj.Data != null)
            {
                // ToString turns Data back into JSON text so Json.NET can rebuild it as a
                // DataTable, skipping null values; without Data, tb stays null and goes to the
                // exporter as null.
                var d = JsonConvert.DeserializeObject(obj.Data.ToString(), typeof(DataTable),
                                            new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                tb = (DataTable) d;
            }

            //列表统计数据
            DataTable total = null;
            if (obj.TotalData != null)
            {
                var JData = (JContainer)obj.TotalData;
                // Only the first element of TotalData becomes the totals table; an empty container
                // leaves total null.
                if (JData.First != null)
                {
                    total = exporter.EntityToDataTable(JData.First);
                }
            }

            //组织列信息集合
            List<ExportColumn> cols = new List<ExportColumn>();
            if (obj.Column != null)
            {
                // Without Column, cols stays empty and the sheet gets only the serial column.
                cols = JsonConvert.DeserializeObject<List<ExportColumn>>(obj.Column.ToString());
            }

            //查询参数条件描述
            string condin = "";
            if (obj.Condin != null)
            {
                condin = BaseUtil.VarToStr(obj.Condin);
            }

            //附加列
            var ms = exporter.GetExcelStream(tb, cols, new ExcelFormat
            {
                TotalData = total,
                Title = title,
                OperName = Sess.User.Name,
                AppendIndex = true,
                QueryParamStr = condin
            });

            //保存响应
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(ms);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ms-excel");
            // The name is URL-encoded as UTF-8 so non-ASCII titles fit in the header, e.g. the
            // title "月报" gives "%e6%9c%88%e6%8a%a5.xlsx".
            result.Content.Headers.ContentDisposition =
                new ContentDispositionHeaderValue("attachment")
                {
                    FileName = HttpUtility.UrlEncode(title + ".xlsx", System.Text.Encoding.UTF8)
                };
            return result;
        }
    }
}
