/*
 * Manages print templates and paper-size settings: listing, loading, adding, updating, deleting,
 * choosing a default template and importing a template from an uploaded text file. Templates are
 * grouped by TargetFileName. Adding or importing is refused when the title is already used under
 * the same TargetFileName. Setting a default clears the flags for that TargetFileName before
 * setting the flag on the chosen template. Adds and updates write a SysLog row through the two
 * InsertLog overloads, built from the session user and the entity's fields, while default and
 * delete actions log through Share.Log.
 */
using System;
using System.Collections.Generic;
using System.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using System.Linq;
using System.Text;
using System.IO;
using System.Web.Http;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model.SysManagement;

namespace PelmeRa.Web.Controllers.Sys
{
    public class PrintController : Page.BasePageController
    {
        #region 打印模版
        /// <summary>
        /// 查询打印模版列表
        /// </summary>
        public List<PrintTemplate> LoadPrintTempList(string type)
        {
            EntityParams entityParms = new EntityParams();
            // The filter is SQL text; the type value is passed through SqlUtil.GetSQLValue before
            // it is joined in.
            entityParms.SqlFilter = "a.TargetFileName =" + SqlUtil.GetSQLValue(type);
            return PrintTemplateBiz.Proxy.ListByParams(entityParms);
        }

        public PrintTemplate loadPrintTemp(string id)
        {
            return PrintTemplateBiz.Proxy.Load(id);
        }

        public ObjResult AddPrintTemp(PrintTemplate printTemp)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            // New templates start with PrintFlag "0" (not default), a file name copied from the
            // title, and both font sizes at 13. These are set before validation, so they overwrite
            // whatever the client sent.
            printTemp.PrintFlag = "0";
            printTemp.TemplateFileName = printTemp.TemplateTitle;
            printTemp.TdFontSize = 13;
            printTemp.ThFontSize = 13;
            if (string.IsNullOrEmpty(printTemp.TemplateTitle))
            {
                result.Status = 0;
                result.Msg = "模版名称不能为空。";   
                return result;
            }
            EntityParams entityParms = new EntityParams();
            // Duplicate check: a template with the same TargetFileName and TemplateTitle blocks
            // the insert.
            string sqlFilter = " 1=1 and a.TargetFileName=" + SqlUtil.GetSQLValue(printTemp.TargetFileName) + "and a.TemplateTitle =" + SqlUtil.GetSQLValue(printTemp.TemplateTitle);
            entityParms.SqlFilter = sqlFilter;
            if (PrintTemplateBiz.Proxy.ListByParams(entityParms).Count > 0)
            {
                result.Status = 0;
                result.Msg = "模版名称已存在，请重新输入。";
                return result;
            }
            // Status is always 1 here, because both failure branches have already returned.
            if (result.Status == 1)
            {
                PrintTemplateBiz.Proxy.Insert(printTemp);
                // ID is read after Insert and returned as text in Code.
                result.Code = printTemp.ID.ToString();
                InsertLog(printTemp, printTemp.PageName + "打印模板", true);
            }
            return result;
        }
        public ObjResult SavePrintTemp(PrintTemplate printTemp)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            // The update runs without the empty-title and duplicate checks that AddPrintTemp
            // performs.
            PrintTemplateBiz.Proxy.Update(printTemp);
            InsertLog(printTemp, printTemp.PageName + "打印模板", false);
            return result;
        }

        public ObjResult setDefaultTemp(string id)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
           

            //查询记录            
            PrintTemplate tMP = PrintTemplateBiz.Proxy.Load(id);
            // The clear uses the loaded template's TargetFileName and must come before the update
            // that sets PrintFlag to "1". If ClearPrintFlag covers every template of that target,
            // clearing afterwards would also reset this one.
            PrintTemplateBiz.Proxy.ClearPrintFlag(tMP.TargetFileName);

            //显示默认标识
            tMP.PrintFlag = "1";
            PrintTemplateBiz.Proxy.Update(tMP);
            // The default change is logged through Share.Log with only the id, not through
            // InsertLog.
            Share.Log(string.Format("设置默认{0}[{1}]", "打印模板-设置", id), "");
           

            return result;
        }


        public ObjResult DoDeleteTemp(string id)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
           

            PrintTemplateBiz.Proxy.Delete(id);
             // The delete is logged by id only, after the Delete call.
             Share.Log(string.Format("删除{0}[{1}]", "打印模板-设置", id), "");
           

            return result;
        }


        /// <summary>
        /// Builds one SysLog row. Missing session values are stored as the text "null", and
        /// OperDate is local time with milliseconds. Description lists the template's settings,
        /// prefixed with the add or modify wording chosen by IsNewEntity.
        /// </summary>
        private void InsertLog(PrintTemplate printTemp, string FuncName, bool IsNewEntity)
        {
            SysLog log = new SysLog();
            log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            log.LogType = "0";
            log.FuncName = FuncName;
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            log.Description = (IsNewEntity ? "新增" : "修改") + "模板" + printTemp.ID.ToString() + "-设置：模板名称："
                + printTemp.TemplateTitle + "，纸张规格：" + printTemp.PageName + "，默认打印：" + printTemp.PrintFlag + "，是否每页打印表头："
                + printTemp.PrintTitle + "，打印单据尾" + printTemp.PrintFooter + "，是否等比缩放：" + printTemp.IsScale
                + "，明细表格设置 表头字体：" + printTemp.ThFontSize.ToString() + "，表体字体：" + printTemp.TdFontSize.ToString() + "，显示单页合计："
                + printTemp.IsPageTotal.ToString();
            SysLogBiz.Proxy.Insert(log);
        }

        /// <summary>
        /// 导入打印模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object DoPrintImport()
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            // Both fields come from the raw request. NewName becomes both the title and the file
            // name of the imported template.
            string TargetFileName = HttpContext.Current.Request["TargetFileName"];
            string TemplateFileName = HttpContext.Current.Request["NewName"];
            if (string.IsNullOrEmpty(TemplateFileName))
            {
                result.Msg = "模板名称不能为空。";
                return result;
            }
            HttpFileCollection hfc = HttpContext.Current.Request.Files;
            string fileExtension = string.Empty;//扩展名
            // Only the first uploaded file is examined, and its lower-cased extension must be
            // .txt; for example, report.TXT passes.
            string[] fileArray = new string[] { ".txt" };
            if (hfc.Count == 0)
            {
                result.Msg = "请选择需要导入的文件。";
                return result;
            }
            fileExtension = Path.GetExtension(hfc[0].FileName).ToLower();
            if (!fileArray.Contains(fileExtension))
            {
                result.Msg = "请确定上传的是txt格式的文件。";
                return result;
            }
            StringBuilder dataText = new StringBuilder();
            try
            {
                // Lines are appended without separators, so the file's JSON is rebuilt as a single
                // string and line breaks inside values are dropped.
                using (StreamReader sr = new StreamReader(hfc[0].InputStream, Encoding.UTF8))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        dataText.Append(line);
                    }
                    if (dataText.Length == 0)
                    {
                        result.Msg = "此文件内容为空。";
                        return result;
                    }
                    System.Web.Script.Serialization.JavaScriptSerializer s = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // An empty ID string is given the numeric text "999" before deserializing into
                    // PrintTemplate; the ID is overwritten with 0 before saving anyway.
                    string strText = dataText.ToString().Replace("\"ID\":\"\"", "\"ID\":\"999\"");
                    PrintTemplate pPrintTemp = s.Deserialize<PrintTemplate>(strText);

                    // This is a case-insensitive substring test: a template whose TargetFileName
                    // is "order" is accepted for a request target "OrderList". A null on either
                    // side throws and ends in the catch below.
                    if(!TargetFileName.ToLower().Contains(pPrintTemp.TargetFileName .ToLower())){
                        result.Msg = "导入模板不是该单据对应的模板，请导出正确模板。";
                        return result;
                    }
                    // The duplicate check uses the new name together with the template's own
                    // TargetFileName, not the request's.
                    if (PrintTemplateBiz.Proxy.ListByParams(new EntityParams() { SqlFilter = " TemplateTitle=" + SqlUtil.GetSQLValue(TemplateFileName) + " and TargetFileName=" + SqlUtil.GetSQLValue(pPrintTemp.TargetFileName) }).Count == 0)
                    {
                        // ID is reset to 0 and SaveTemplate is called in "saveNew" mode. PrintFlag
                        // and PrintTitle are forced to "0" whatever the file held.
                        pPrintTemp.ID = 0;
                        pPrintTemp.TemplateFileName = TemplateFileName;
                        pPrintTemp.TemplateTitle = TemplateFileName;
                        pPrintTemp.PrintFlag = "0";
                        pPrintTemp.PrintTitle = "0";
                        PrintTemplateBiz.Proxy.SaveTemplate(pPrintTemp, "saveNew", null);
                    }
                    else
                    {
                        result.Msg = "已经存在该模板名称，请修改后再试";
                        return result;
                    }
                }
            }
            catch 
            {
                // Failures while reading, deserializing, checking or saving all produce this same
                // message, and the exception itself is discarded.
                result.Msg = "读取文件出错，请上传正确的导入文件";
                return result;
            }
            // Reached only after SaveTemplate has returned without throwing.
            result.Status = 1;
            return result;
        }
        #endregion

        #region 打印纸张
        /// <summary>
        /// 查询打印纸张列表
        /// </summary>
        [AcceptVerbs("Get")]
        public List<PrintPageSetting> LoadPageSettingList()
        {
            EntityParams entityParms = new EntityParams();
            return PrintPageSettingBiz.Proxy.ListByParams(entityParms);
        }


        public PrintPageSetting LoadPageSetting(string id)
        {
            // Ids arrive URL-encoded and are decoded as UTF-8 before the load.
            id = System.Web.HttpUtility.UrlDecode(id, Encoding.UTF8);
            return PrintPageSettingBiz.Proxy.Load(id);
        }

        public ObjResult AddPageSetting(PrintPageSetting pageSetting)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            // Id serves as the paper name, as the message shows. No duplicate check is made here;
            // IsExPageSetting is the separate lookup for that.
            if (string.IsNullOrEmpty(pageSetting.Id))
            {
                result.Status = 0;
                result.Msg = "纸张名称不能为空。";

                return result;
            }

            if (result.Status == 1)
            {
                PrintPageSettingBiz.Proxy.Insert(pageSetting);
                result.Code = pageSetting.Id.ToString();
                InsertLog(pageSetting, "新增打印模板-纸张设置");
            }
            return result;
        }
        public ObjResult SavePageSetting(PrintPageSetting pageSetting)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            PrintPageSettingBiz.Proxy.Update(pageSetting);
            InsertLog(pageSetting, "修改打印模板-纸张设置");
            return result;
        }
        /// <summary>
        /// Returns true when Find yields null, meaning no setting uses this id yet, and false when
        /// one exists.
        /// </summary>
        public Boolean IsExPageSetting(string id)
        {
            if (PrintPageSettingBiz.Proxy.Find(id) == null)
            {

                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Same session and date handling as the template overload. Description lists the paper id,
        /// its size and its four margins.
        /// </summary>
        private void InsertLog(PrintPageSetting pageSetting, string FuncName)
        {
            SysLog log = new SysLog();
            log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            log.LogType = "0";
            log.FuncName = FuncName;
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            log.Description = "打印模板-纸张设置：纸张规格：" + pageSetting.Id + "，宽度：" + pageSetting.Width.ToString() + "，高度"
                + pageSetting.Height.ToString() + "，页边距 左：" + pageSetting.PaddingLeft.ToString() + "，右：" + pageSetting.PaddingRight.ToString() + "，顶端："
                + pageSetting.PaddingTop.ToString() + "，底部：" + pageSetting.PaddingBottom.ToString();
            SysLogBiz.Proxy.Insert(log);
        }
        #endregion
    }
}
