/*
 * Uploads product barcodes to a remote barcode service in resumable runs, keeping progress in an
 * XML file in the bin folder. When the file is missing, ReadyWork snapshots every item whose
 * barcode starts with 69 and has 13 characters, numbering them 1..n in TracingId. It then selects
 * the items numbered above the Tracing element's saved value. ReadXmlAndTracing sends those one by
 * one and writes back the last number reached. The doc and xlist fields carry state between the
 * two methods, so they must run in that order.
 */
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Params;
using PelmeRa.Model.Purchase;
using PelmeRa.Model.Retail;
using Newtonsoft.Json;
using Quartz;
using System.Collections.Generic;
using System;
using System.Data;
using System.Net;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using ZalvoRa.Core;
using System.IO;

namespace PelmeRa.Web.AutoJobs
{
    public class CloudsBarCodeJob : IJob
    {
        private XDocument doc;
        private List<XElement> xlist;
        private ItemInfo info = new ItemInfo();
        Item item;
        private ScheduleJobFactory sjf = new ScheduleJobFactory();
        private string Path = AppDomain.CurrentDomain.BaseDirectory + @"bin\CloudsBarCode.xml";
        public void Execute(IJobExecutionContext context)
        {
            ReadyWork();
            ReadXmlAndTracing();
        }

        /// <summary>
        /// 准备工作
        /// </summary>
        public void ReadyWork()
        {
            if (!File.Exists(Path))
            {
                EntityParams ep = new EntityParams();
                ep.SqlFilter = " a.Barcode like '69%' ";
                var barcodeItems = EntityBiz<ItemBiz, Item>.Proxy.ListByParams(ep).Where(a => a.Barcode.Length == 13).ToList();
                if (barcodeItems.Count > 0)
                {
                    XElement root = new XElement("root");
                    // The Tracing element starts at 0, meaning nothing has been sent yet.
                    root.Add(new XElement("Tracing", "传输标识", new XAttribute("TracingId", "0")));
                    int i = 0;
                    foreach (var item in barcodeItems)
                    {
                        i++;
                        root.Add(new XElement("Item", item.Name, new XAttribute("Id", item.Id),
                            new XAttribute("Barcode", item.Barcode), new XAttribute("Name", item.Name ?? string.Empty),
                            new XAttribute("UnitId", item.UnitId ?? string.Empty), new XAttribute("Size", item.Size ?? string.Empty),
                            new XAttribute("ProductPlace", item.ProductPlace ?? string.Empty), new XAttribute("TracingId", i.ToString())));
                    }
                    root.Save(Path);
                }
                else
                {
                    // With no matching items no file is written, sjf.RemoveJob() is called, and
                    // doc and xlist stay null, so ReadXmlAndTracing also takes its empty branch.
                    sjf.RemoveJob();
                    return;
                }
            }
            doc = XDocument.Load(Path);
            XElement tracings = doc.Root.Element("Tracing");
            int TracId = int.Parse(tracings.Attribute("TracingId").Value);
            // Only items numbered above the saved value remain; e.g. with 5 items and a saved 3,
            // items 4 and 5 are sent.
            xlist = doc.Root.Elements("Item").Where(e => int.Parse(e.Attribute("TracingId").Value) > TracId).ToList();
        }

        /// <summary>
        /// 把数据发送到服务器上
        /// </summary>
        private void ReadXmlAndTracing()
        {
            int i = 0;
            try
            {
                if (xlist == null || xlist.Count <= 0)
                {
                    sjf.RemoveJob();
                    return;
                }
                foreach (var e in xlist)
                {
                    item = new Item();
                    item.Id = e.Attribute("Id").Value;
                    item.Barcode =ReturnUrlValue(e.Attribute("Barcode").Value);
                    item.Name = ReturnUrlValue(e.Attribute("Name").Value);
                    item.UnitId = ReturnUrlValue(e.Attribute("UnitId").Value);
                    item.Size = ReturnUrlValue(e.Attribute("Size").Value);
                    item.ProductPlace = ReturnUrlValue(e.Attribute("ProductPlace").Value);
                    // i is set before the upload, so on a failure it holds the number of the item
                    // that failed.
                    i = int.Parse(e.Attribute("TracingId").Value);
                    UploadCloudBarcodeAction(item);
                }
                doc.Root.Element("Tracing").SetAttributeValue("TracingId", i.ToString());
                doc.Save(Path);
                // After a full pass the highest number sent is saved and sjf.RemoveJob() is
                // called.
                sjf.RemoveJob();
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetDebugLogAsync("云条码传输异常" + ex.Message);
                XElement tracings = doc.Root.Element("Tracing");
                // Saving i - 1 marks the failed item as unsent: if item 3 fails, 2 is stored and
                // the next run starts at 3. If the failure comes before any TracingId is read, 0
                // is stored and the next run starts again from item 1.
                i = i == 0 ? 0 : i - 1;
                tracings.SetAttributeValue("TracingId", i.ToString());
                doc.Save(Path);
            }
        }

        private string UploadCloudBarcodeAction(Item item)
        {
            // The hash is the MD5 of the barcode plus a fixed suffix, cut to at most 32
            // characters, and is sent as hashCode beside the escaped fields in the URL path.
            string md5code = StreamUtil.MD5(item.Barcode + "BARCODE_SALT_PLACEHOLDER");
            if (md5code.Length > 32)
            {
                md5code = md5code.Substring(0, 32);
            }
            string req = @"http://barcode.example/Service1.svc/SaveBarcodeInfo/barcode=" + Uri.EscapeDataString(item.Barcode) + "/hashCode=" + md5code + "/Name=" + Uri.EscapeDataString(item.Name) + "/Unit=" + Uri.EscapeDataString(item.UnitId) + "/Spec=" + Uri.EscapeDataString(item.Size) + "/ProductPlace=" + Uri.EscapeDataString(item.ProductPlace) + "";

            GC.Collect();
            HttpWebRequest hreq = (HttpWebRequest)WebRequest.Create(req);
            hreq.Method = "GET";
            hreq.Timeout = 5 * 1000;
            hreq.KeepAlive = false;
            hreq.Credentials = CredentialCache.DefaultCredentials;
            ServicePointManager.DefaultConnectionLimit = 50;
            // A timeout or an error status throws here, and the exception reaches the catch in
            // ReadXmlAndTracing.
            HttpWebResponse rep = (HttpWebResponse)hreq.GetResponse();
            string result = string.Empty;
            if (rep.StatusCode == HttpStatusCode.OK)
            {
                byte[] returnbyte;
                using (Stream stream = rep.GetResponseStream())
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    returnbyte = ms.ToArray();
                }
                result = Encoding.UTF8.GetString(returnbyte);

            }
            rep.Close();
            rep = null;
            hreq.Abort();
            hreq = null;
            // Returns the UTF-8 body, or an empty string for a non-OK status; ReadXmlAndTracing
            // does not use the result.
            return result;
        }

        /// <summary>
        /// 解决URL传递中*#%的问题
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public string ReturnUrlValue(string value)
        {
            // An empty value becomes the literal text "null"; otherwise *, % and # are swapped for
            // marker tokens, e.g. "5*10%" becomes "5-xh-10-bfh-". Trim runs after the length
            // check, so an all-space value becomes empty rather than "null".
            if (value.Length == 0)
            {
                value = "null";
            }
            else
            {
                value = value.Replace("*", "-xh-").Replace("%", "-bfh-").Replace("#", "-jh-").Trim();
            }
            return value;
        }
    }
}
