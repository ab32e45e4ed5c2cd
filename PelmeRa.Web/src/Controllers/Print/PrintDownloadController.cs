/*
 * Moves print templates in and out as downloadable text files. Receipt templates travel as a name,
 * a width and an XML body joined by "&split;". Invoice templates travel as a JSON serialization of
 * the whole InvoicePrintTemplate. Each import action reads the first uploaded file and reverses
 * the matching download. Both directions use Encoding.Default, so a file round-trips when it is
 * exported and imported on machines with the same default code page.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.Print;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model.SysManagement;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;

namespace PelmeRa.Web.Controllers.Print
{
    /// <summary>
    /// 打印模板的导入与导出
    /// </summary>
    public class PrintDownloadController : ApiController
    {
        [HttpGet]
        public HttpResponseMessage Index(string id)
        {
            var template = PosTemplateBiz.Proxy.SelectPosTemplate(id);
            StringBuilder sb = new StringBuilder();
            // Fields are written as name, width, XML; for a template named Counter at 80mm the
            // file starts "Counter&split;80mm&split;" followed by the XML.
            sb.Append(template.Name + "&split;");
            sb.Append(template.TemplateWidth + "&split;");
            // Every "--" in the XML becomes "&quot;", and Import turns "&quot;" back into "--"
            // before storing.
            sb.Append(template.XML.Replace("--", "&quot;"));
            byte[] buffer = Encoding.Default.GetBytes(sb.ToString());
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(new MemoryStream(buffer));
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = template.Name + ".txt"
            };
            return result;
        }

        [HttpPost]
        public object Import()
        {
            HttpFileCollection Files = HttpContext.Current.Request.Files;

            if (Files.Count > 0)
            {
                byte[] Data = new byte[Files[0].ContentLength];
                Files[0].InputStream.Read(Data, 0, Files[0].ContentLength);
                // Only the first three segments are used; fewer than three means the file does not
                // have the layout that Index writes.
                string[] strArry = Regex.Split(Encoding.Default.GetString(Data), "&split;");
                if (strArry.Count() < 3)
                {
                    return new { success = false, msg = "导入模板格式不正确，请导出正确模板。" };
                }

                // An HHmmss timestamp is appended so repeated imports of one file get different
                // names. If the result is over 20 characters only its last 20 are kept, so an
                // 18-character name plus 6 digits loses its first 4 characters.
                string name = strArry[0] + DateTime.Now.ToString("HHmmss");
                if (name.Length > 20)
                {
                    name = name.Substring(name.Length - 20);
                }

                // Arguments go in as name, XML, width, which is a different order from the file's
                // name, width, XML.
                PosTemplateBiz.Proxy.InserPosTemplate(name, strArry[2].Replace("&quot;", "--"), strArry[1]);
                return new { success = true };
            }
            return new { success = false, msg = "请选择文件。" };
        }

        /// <summary>
        /// 下载发票模板
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage DownLoadInvoicePrintTemplate(string id)
        {
            var invoicePrintTemplate = InvoicePrintTemplateBiz.Proxy.Load(id);

            JavaScriptSerializer jss = new JavaScriptSerializer();
            byte[] buffer = Encoding.Default.GetBytes(jss.Serialize(invoicePrintTemplate));
            var result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(new MemoryStream(buffer));
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = invoicePrintTemplate.Name + ".txt"
            };
            return result;
        }

        /// <summary>
        /// 导入发票模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object ImportInvoicePrintTemplate()
        {
            HttpFileCollection Files = HttpContext.Current.Request.Files;

            if (Files.Count == 0)
            {

                return new { success = false, msg = "请选择文件。" };
            }

            byte[] Data = new byte[Files[0].ContentLength];
            Files[0].InputStream.Read(Data, 0, Files[0].ContentLength);
            string str = Encoding.Default.GetString(Data);
            JavaScriptSerializer jss = new JavaScriptSerializer();

            // A file that deserializes to null, or to a template with no Name, is rejected.
            InvoicePrintTemplate output = jss.Deserialize<InvoicePrintTemplate>(str);
            if (output == null || string.IsNullOrEmpty(output.Name))
            {
                return new { success = false, msg = "导入模板格式不正确，请导出正确模板。" };
            }

            // The Id carried in the file is replaced by a new one from GetSheetNo, and
            // DefaultValue is forced to false whatever the file held.
            output.Id = DataBiz< MiscBiz>.Proxy.GetSheetNo("TP", "00");
            output.DefaultValue = false;
            InvoicePrintTemplateBiz.Proxy.Insert(output);
            return new { success = true };
        }
    }
}
