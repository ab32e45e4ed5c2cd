/*
 * Turns a dynamic request payload into an Excel download: it reads two column/data pairs, a title
 * and conditions, logs the export, passes them to PromotionExcelExporter, and returns the stream
 * as an HTTP 200 attachment.
 */
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System.Text;
using System.Net.Http;
using System.Net;

namespace PelmeRa.Web.Controllers.Promotion
{
    public partial class PromotionSheetController : SheetPageController<PromotionM>
    {
        public HttpResponseMessage PromotionExportExcel(dynamic obj)
        {
            var conditions = obj.conditions;
            var printCols1 = obj.printCols1;
            var printData1 = obj.printData1;
            var printCols2 = obj.printCols2;
            var printData2 = obj.printData2;
            // Only the first column set is required; when it is missing, null is returned and
            // nothing is logged.
            if (printCols1 == null) return null;
            string title = obj.title;
            // When modeTypeName is present, the title is read through its Value member.
            if (obj.modeTypeName != null)
            {
                title = obj.title.Value;
            }
            // The log entry's name is a fixed prefix followed by the title.
            string name = string.Format("导出{0}", title);
            Share.LogAction(title, name, "", "");
            ExcelTool.PromotionExcelExporter exporter = new ExcelTool.PromotionExcelExporter();
            var stream = exporter.GetExcelStreamPromotion(printData1, printCols1, printData2, printCols2, title, conditions);
            HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(stream);
            result.Content.Headers.ContentType =
                new System.Net.Http.Headers.MediaTypeHeaderValue("application/vnd.ms-excel");
            result.Content.Headers.ContentDisposition =
                new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment")
                {
                    FileName = System.Web.HttpUtility.UrlEncode(title + ".xls", Encoding.UTF8)
                };
            return result;
        }
    }
}
