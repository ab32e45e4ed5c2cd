/*
 * Turns a base64-encoded image posted by the client into a one-page PDF download. ConvertPdf reads
 * pngdata and filename from the dynamic body, then returns a response whose content is produced
 * later by a push-stream callback. That callback decodes the image, sizes the page to it with no
 * margins, and writes the PDF straight into the response stream.
 */
using iTextSharp.text;
using ICSharpCode.SharpZipLib.Zip;
using GalvaVio.Web;
using GalvaVio.Web.DataAdapters;
using GalvaVio.Web.Report;
using iTextSharp.text.pdf;
using PelmeRa.Bll;
using PelmeRa.Bll.NewReport;
using PelmeRa.Model;
using PelmeRa.Model.NewReport;
using PelmeRa.Model.Report;
using Quanerel.Core;
using VellaVio.Web;
using PelmeRa.Web;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ElleRio;
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Transactions;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using LanteTec.Bll;
using Newtonsoft.Json;
using ZXing;
using ZXing.QrCode;
using ICSharpCode.SharpZipLib.Checksum;

namespace PelmeRa.Web.Controllers
{
    public partial class ReportController : BasePageController
    {
        public string CacheTable = "CacheTable";
        public string CacheMode = "0";
        private int QueryPage_GetMaxStatOriginalRows = 20000;

        /// <summary>
        /// 格式转化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object ConvertPdf(dynamic obj)
        {
            string pngdata = obj.pngdata;
            string filename = obj.filename;
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.OK);
            // The lambda runs when the response body is written, not when ConvertPdf returns, so a
            // bad base64 string or unreadable image fails during streaming rather than here.
            response.Content = new PushStreamContent((outputStream, content, context) =>
            {


                PdfWriter writer = null;
                Document document = null;
                try
                {
                    using (var ms = new MemoryStream(Convert.FromBase64String(pngdata)))
                    {

                        Bitmap img = new Bitmap(ms);
                        float width = img.Width, height = img.Height;

                        // Page size in points equals the bitmap's size in pixels, so an 800 by 600
                        // image gives an 800 by 600 point page.
                        document = new Document(new iTextSharp.text.Rectangle(width, height));
                        document.SetMargins(0, 0, 0, 0);
                        iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(img, ImageFormat.Png);

                        // Scaling to the page's own dimensions, together with the zero margins,
                        // makes the image fill the single page exactly.
                        image.ScaleToFit(img.Width, img.Height);
                        writer = PdfWriter.GetInstance(document, outputStream);

                        document.Open();
                        document.NewPage();
                        document.Add(image);
                        document.Close();
                    }
                }
                finally
                {
                    document.Close();
                    // Closing the output stream is what tells PushStreamContent that the response
                    // body is complete.
                    outputStream.Close();
                    writer.Close();
                }
            });
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = HttpUtility.UrlEncode(filename + ".pdf")
            };
            return response;
        }
    }
}
