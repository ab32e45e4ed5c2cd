/*
 * Serves the approval, stop, multi-stage workflow and bulk-import endpoints of a generic sheet
 * page. The approve, stop and validate hooks are virtual, so subclasses override them for each
 * sheet type, and DoStop logs the action and then passes control to OnStop. The workflow checks
 * take the branch and stage from the sheet id and ask the template service whether a flow applies
 * and whether the current user may act on the next stage. DoBatchImport reads an uploaded Excel or
 * text file into comma-separated rows and returns a preview with any duplicate rows.
 * ExportExcelDetailForImport builds an empty template workbook from a list of captions.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.ExcelTool;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Http;
using GalvaVio.Web;
using System.IO;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity
    {
        // duplicateStringBuilder, PageTitle, EditColList and ImportParam are declared once, in
        // SheetPageController.cs and SheetPageController.ImportEntries.cs.

        protected virtual ObjResult OnApprove(string id)
        {
            // By default approval succeeds with Status 1; sheet-specific controllers override this
            // to do the real work.
            return new ObjResult { Status = 1 };
        }
        protected virtual ObjResult OnEvtatixApprove(string id, bool IsEvtatixApprove)
        {
            return new ObjResult { Status = 1 };
        }
        protected override ObjResult OnValidate(T entity)
        {
            return base.OnValidate(entity);
        }


        /// <summary>
        /// Callers post an object with id, cancelReason and an optional PageName, which is read
        /// only for the log text.
        /// </summary>
        [HttpGet, HttpPost]
        public ObjResult DoStop(dynamic obj)
        {
            string id = obj.id;

            string cancelReason = obj.cancelReason;
            // Any failure while building or writing the log, including a binder error from the
            // dynamic object, is swallowed, so a logging problem never blocks the stop.
            try
            {
                string sheetName = obj.PageName != null ? obj.PageName.Value : "";
                string log = string.Format("终止{0}{1}", sheetName, id);
                Share.LogAction(sheetName, log);
            }
            catch (Exception)
            {

            }
            return OnStop(id, cancelReason);
        }
        protected virtual ObjResult OnStop(string id, string cancelReason)
        {
            // The default result is left unset; subclasses supply the real stop behaviour.
            return new ObjResult();
        }

        protected override bool CheckUseMultiApproveMode(string sheetId)
        {
            // The id must be at least 14 characters long and end in 9 digits, for example any
            // 14-character id whose last nine characters parse as an integer; anything else never
            // uses the workflow.
            if (sheetId.Length < 14)
            {
                return false;
            }
            var sheetSeq = 0;
            if (!Int32.TryParse(sheetId.Substring(sheetId.Length - 9, 9), out sheetSeq))
            {
                return false;
            }
            if (BaseUtil.VarToStr(sheetId).IsEmpty())
                return false;
            if (BaseUtil.VarToStr(sheetId).Length < 2)
                return false;

            var branchId = "";
            var sheetDate = "";

            var stage = 0;
            // This fills branchId, stage and sheetDate in place; sheetDate is not used here.
            DataBiz<MiscBiz>.Proxy.GetBranchAndStage(sheetId, ref branchId, ref stage, ref sheetDate);
            if (stage > 0)//月结后单据显示工作流
            {
                return true;
            }

            //如果要启用工作流, 必须要先有模板
            var sheetCode = sheetId.Substring(0, 2).ToUpper();
            // With no posted stage, the workflow is used only when a template exists for the
            // uppercased two-letter sheet prefix in this branch.
            if (MultipleApproveTemplateBiz.Proxy.GetTemplateIdOfSheet(sheetCode, branchId).IsEmpty())
            {
                return false;
            }
            return true;
        }
        protected override MultiApproveAuth SheetIfCanApproveInFlow(string sheetId)
        {
            var result = new MultiApproveAuth();
            var userId = Sess.User.ID;
            // The prefix is taken only when the id is longer than 2 characters, so a bare
            // two-letter id yields an empty code and an empty result.
            var sheetCode = BaseUtil.VarToStr(sheetId).Length > 2 ? BaseUtil.VarToStr(sheetId).ToUpper().Substring(0, 2) : "";
            if (userId.IsEmpty() || sheetCode.IsEmpty())
            {
                return result;
            }

            var branchId = "";
            var sheetDate = "";
            var stage = 0;
            DataBiz<MiscBiz>.Proxy.GetBranchAndStage(sheetId, ref branchId, ref stage, ref sheetDate);
            if (stage > 0)//月结后单据显示工作流
            {
                result.IsPreApprove = true;
            }
            // The permission check targets the next stage: a sheet at stage 0 asks about stage 1,
            // and a sheet at stage 2 asks about stage 3.
            result.IsMultiApproveAuth = MultipleApproveTemplateBiz.Proxy.IfCanApproveInFlow(userId, sheetCode, branchId, stage + 1);
            return result;
        }
        public List<string> GetMultiApproveFlow(string sheetId)
        {
            var flows = new List<string>();
            var ep = new EntityParams();
            // The id is quoted through SqlUtil.GetSQLValue before it is placed in the filter text.
            ep.SqlFilter = "SheetId=" + SqlUtil.GetSQLValue(BaseUtil.VarToStr(sheetId));
            var multiFlows = MultiStageApproveFlowBiz.Proxy.ListByParams(ep);
            var seq = 0;
            foreach (var flow in multiFlows)
            {
                // "1" maps to agree and "0" to disagree; any other value, including null, is shown
                // as a rollback.
                var approveFunc = flow.ApproveFunc == "1" ? "同意" : flow.ApproveFunc == "0" ? "不同意" : "回退";
                // The pre-increment numbers entries from 1, so the first line reads
                // "1.<operator>于<date>…", with the date in yyyy-MM-dd form.
                var fl = string.Format("{4}.{0}于{1}【{2}】此单据，附言:{3}", flow.ApproveOperName, flow.ApproveDate.ToString("yyyy-MM-dd"), approveFunc, flow.ApproveMemo, ++seq);
                flows.Add(fl);
            }
            return flows;
        }

        [HttpPost]
        public dynamic DoBatchImport()
        {
            var editCols = HttpContext.Current.Request["editCols"];
            EditColList = JsonConvert.DeserializeObject<List<EditCols>>(editCols);
            // The column list is stored in the session as well as on the controller, so code that
            // runs outside this request can read it.
            ExtSessions.SessionExt(this).Set("EditColList", EditColList);
            ImportParam = HttpContext.Current.Request["importParam"];
            PageTitle = HttpContext.Current.Request["PageTitle"];
            HttpServerUtility server = HttpContext.Current.Server;
            string path = server.MapPath("~");
            HttpFileCollection fileCollection = HttpContext.Current.Request.Files;

            string fileType = string.Empty;
            string validateMsg = ValidateFile(fileCollection, ref fileType);
            // A non-empty validation message is returned as a plain string instead of the usual
            // anonymous object.
            if (validateMsg != "")
            {
                return validateMsg;
            }
            //
            List<string> strList = null;
            if (fileType.Equals(".xls") || fileType.Equals(".xlsx"))
            {
                try
                {
                    // The delivery page has its own Excel reader. Both readers are given ',' and
                    // '`' as separator characters.
                    if (PageTitle == "配送分货单")
                    {
                        strList = ExcelHelper.ReadDeliveryExcelFileAsStringList(fileCollection[0].InputStream, ',', '`');
                    }
                    else
                    {
                        strList = ExcelHelper.ReadExcelFileAsStringList(fileCollection[0].InputStream, ',', '`');
                    }
                }
                catch
                {
                    throw new InvalidOperationException("读取文件出错，请上传正确的导入文件");
                }
            }
            else if (fileType.Equals(".txt") && PageTitle != "配送分货单")//excel中单列字符串有逗号,".txt" 分割符为"/t"
            {
                try
                {
                    strList = TxtUtil.ReadTxtFileAsStringList(fileCollection[0].InputStream);
                }
                catch
                {
                    throw new InvalidOperationException("读取文件出错，请上传正确的导入文件");
                }

                // Tabs become commas so text rows split the same way as Excel rows in the later
                // steps.
                for (int i = 0; i < strList.Count(); i++)
                {
                    if (strList[i].Contains("\t"))
                    {
                        strList[i] = strList[i].Replace("\t", ",");
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("不受支持的文件类型：{0}，请上传Excel文件(.xls, .xlsx)或文本文件(.txt)。", fileType));
            }
            if (strList.Count == 0)
            {
                return new { Error = "此文件内容为空。", ImportedCount = 0 };
            }
            //获取衡量字段数
            int fieldCount = strList[0].Split(',').Length;
            string duplicateMessage;
            var duplicateTable = "";
            //首次上传
            string previewMessage = PreviewUploadedFile(strList, PageTitle, out duplicateMessage);
            // The duplicate table is built only when duplicateStringBuilder holds text after the
            // preview, with the title row from RetrieveTitleRow as its header.
            if (duplicateStringBuilder != null && duplicateStringBuilder.Length > 0)
            {
                duplicateTable = "<table cellpadding='0' id='grid' cellspacing='0' border='0' class='importingTable'><tr>"
                    + RetrieveTitleRow() + "</tr>" + duplicateStringBuilder + "</table>";
            }
            return new { PreviewDataGrid = previewMessage, DuplicateMessage = duplicateMessage, DuplicateTable = duplicateTable, ImportedCount = fieldCount };
        }

        public HttpResponseMessage ExportExcelDetailForImport(dynamic entityNew)
        {
            var filename = "导入模板";
            ExcelExporter exporter = new ExcelExporter();
            // The column text is serialized to JSON and every double quote is then stripped, so
            // only the unquoted caption list is left.
            string strFields = JsonConvert.SerializeObject(entityNew.ColunmDate.ToString());
            strFields = strFields.Replace("\"", "");
            //定义导出的数据表并导出
            List<ExportColumn> exportFields = new List<ExportColumn>();
            // Captions are separated by the Chinese enumeration comma '、'.
            string[] arrfields = strFields.Split('、');

            if (strFields != null & strFields.Length > 0)
            {

                // Blank entries are skipped, but Index keeps each caption's original position:
                // "A、、B" gives A at index 0 and B at index 2.
                for (var i = 0; i <= arrfields.Length - 1; i++)
                {
                    if (arrfields[i].Trim() != "")
                    {
                        string caption = arrfields[i].Trim();
                        caption = caption.Replace("\"", "");
                        exportFields.Add(new ExportColumn { ColDataType = "string", Index = i, Align = "center", Caption = caption, Caption2 = "", Name = caption, Visible = true });
                    }
                }
            }

            MemoryStream ret = exporter.GetExcelStream(exportFields);

            HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
            result.Content = new StreamContent(ret);
            result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ms-excel");
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = HttpUtility.UrlEncode(filename + ".xlsx", Encoding.UTF8)
            };

            return result;
        }
    }
}
