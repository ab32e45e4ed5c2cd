/*
 * Exports every row of a list page's query to an Excel download. It logs the export under the page
 * name, then widens the paging in the posted condition object so GetListData returns all matching
 * rows. The rows are turned into a DataTable if they are not one already. ExcelExporter builds the
 * file stream, using the optional client column settings and the query text. The stream goes back
 * as a named attachment.
 */
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class ListPageController<T> where T : LanteTec.Model.Entity
    {
        /// <summary>
        /// DataGrid导出接口
        /// </summary>
        /// <returns></returns>
        public HttpResponseMessage ExportExcel(dynamic obj)
        {
            // "_" serves as the log name, sheet title and file name when the request carries no
            // PageName.
            string pageName = "_";
            if (obj.Condi.PageName != null)
                pageName = obj.Condi.PageName.Value;

            string logContent = string.Format("导出{0}", pageName);
            Share.LogAction(pageName, logContent);

            //获取数据实体
            obj.Condi.PageSize.Value = int.MaxValue;
            obj.Condi.ActiveIndex.Value = 1;
            // The first page at size int.MaxValue, set just above, makes this one call return
            // every matching row, not one page.
            var result = GetListData(obj.Condi);

            ExcelExporter ee = new ExcelExporter();
            System.Data.DataTable t = null;
            // GetListData can return either a ready DataTable or an entity list; only the list is
            // converted.
            if (result.DataList is System.Data.DataTable)
                t = result.DataList;
            else
                t = ee.EntityToDataTable(result.DataList);

            List<ExportColumn> columnList = null;
            // Column is turned back into JSON text and parsed into ExportColumn items; when it is
            // absent, null goes to the exporter.
            if (obj.Column != null)
                columnList = JsonConvert.DeserializeObject<List<ExportColumn>>(obj.Column.ToString());

            string qstr = "";
            if (obj.CondiStr != null)
                qstr = BaseUtil.VarToStr(obj.CondiStr);

            var excelStream = ee.GetExcelStream(t, columnList, new ExcelFormat
            {
                TotalData = result.TotalData,
                Title = pageName,
                OperName = Sess.User.Name,
                AppendIndex = true,
                QueryParamStr = qstr
            });


            HttpResponseMessage re = new HttpResponseMessage(HttpStatusCode.OK);
            re.Content = new StreamContent(excelStream);
            re.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ms-excel");
            // The name is URL-encoded as UTF-8 so non-ASCII page names can travel in the header.
            re.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = HttpUtility.UrlEncode(pageName + ".xlsx", System.Text.Encoding.UTF8) };
            return re;
        }
    }
}
