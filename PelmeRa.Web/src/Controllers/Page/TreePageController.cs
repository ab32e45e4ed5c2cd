/*
 * Generic Web API base controller that adds tree loading, print logging and an Excel
 * import-template download to the list-page CRUD of ListPageController<T>. Both tree endpoints
 * hand off to virtual GetTreeData overloads that return null here, so a subclass must override
 * them to supply rows. GetTreeDataById trims the posted Id before passing it on. AddPrintCount
 * writes a log entry and reports success even when logging throws. ExportExcelDetailForImport
 * turns a '、'-separated list of captions into an empty spreadsheet sent back as a download.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Http;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using LanteTec.Model;
using PelmeRa.Bll;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// 提供适合程序树的Crud 功能
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TreePageController<T> : ListPageController<T>
        where T : Entity
    {
        /// <summary>
        /// 获取树节点
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetTreeData(dynamic obj = null)
        {
            // Returns null unless a subclass overrides it; reached through the GetTreeDataBase
            // endpoint.
            return null;
        }

        /// <summary>
        /// 供第一次加载默认ID，和初始加载使用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual DataTable GetTreeData(string id)
        {
            // Returns null unless overridden; reached through GetTreeDataById with an already
            // trimmed id.
            return null;
        }

        [HttpPost]
        public DataTable GetTreeDataBase(dynamic obj)
        {
            // Because obj is dynamic, the overload is chosen at run time from the argument's
            // actual type.
            return GetTreeData(obj);
        }

        [HttpPost]
        public DataTable GetTreeDataById(dynamic obj)
        {
            string id = (string)(obj.Id);
            // A null or empty Id skips trimming and is passed on as it is.
            if (!string.IsNullOrEmpty(id))
            {
                id = id.Trim();//有时候传递过来的数据前面有个空格，要注意
            }
            return GetTreeData(id);
        }

        protected override Type DoGetEntityType()
        {
            return typeof(T);
        }

        #region 打印计数

        /// <summary>
        /// 打印计数
        /// </summary>
        /// <param name="obj">打印id</param>
        /// <returns></returns>
        public ObjResult AddPrintCount(dynamic obj)
        {
            // Read outside the try, so a missing Id throws here instead of being swallowed below.
            string Id = Convert.ToString(obj.Id.Value);
            //获取打印数据记录日志
            try
            {
                // Falls back to an empty module name when PageName was not posted.
                string moduleName = obj.PageName != null ? obj.PageName.Value : "";
                string detail = string.Format("打印{0}{1}", moduleName, Id);
                Share.LogAction(moduleName, detail, "", "");
            }
            catch (Exception)
            {
            }
            // Status 1 is returned whether or not the log write succeeded.
            return new ObjResult() { Status = 1 };
        }
        #endregion

        /// <summary>
		/// 导出导入Excel
		/// </summary>
		/// <param name="entityNew">entityNew.ColunmDate 显示的Excel模板数据标题</param>
		/// <returns></returns>
		[HttpPost]
        public HttpResponseMessage ExportExcelDetailForImport(dynamic entityNew)
        {
            var fileName = "导入模板";
            var export = new ExcelTool.ExcelExporter();


            // Serializing the string wraps it in JSON quotes, which the Replace then strips, e.g.
            // 编号、名称 stays 编号、名称.
            string dataTitles = JsonConvert.SerializeObject(entityNew.ColunmDate.ToString());
            dataTitles = dataTitles.Replace("\"","");

            List<ExportColumn> columns = new List<ExportColumn>();
            // For "编号、、名称" this gives three parts; the empty one is skipped, but Index keeps i, so
            // 名称 gets Index 2.
            string[] cols = dataTitles.Split('、');
            if (dataTitles != null && dataTitles.Length > 0)
            {
                for (int i = 0; i <= cols.Length - 1; i++)
                {
                    if (cols[i].Trim() != "")
                    {
                        string colsName = cols[i].Trim();
                        colsName = colsName.Replace("\"","");
                        // Every column is a visible, centred string column whose Name equals its
                        // caption.
                        columns.Add(new ExportColumn() { ColDataType = "string", Index = i, Align = "center", Caption = colsName, Caption2 = "", Name = colsName, Visible = true });
                    }
                }
            }
            var stream = export.GetExcelStream(columns);

            var reponse = new HttpResponseMessage(HttpStatusCode.OK);
            reponse.Content = new StreamContent(stream);
            reponse.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ms-excel");
            reponse.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = HttpUtility.UrlEncode(fileName + ".xlsx", System.Text.Encoding.UTF8)
            };
            return reponse;
        }
    }
}
