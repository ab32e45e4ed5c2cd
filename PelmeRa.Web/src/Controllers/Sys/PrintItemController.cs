/*
 * Edits invoice print templates whose layout is kept in two forms: a JSON list of PrintItem
 * positions and styles used by the page (HeaderSetting), and a LODOP print script (Context).
 * Loading a template rebuilds the JSON from the script when HeaderSetting is empty, and every save
 * regenerates the script from the JSON, so the JSON is the edited form. The page data lists
 * printable fields grouped by type. Saving a template marked default passes its Id to
 * UpdateDefaultTemplate so the other templates are unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Web.Http;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model.SysManagement;
using System.Data;

namespace PelmeRa.Web.Controllers.Sys
{
    public class PrintItemController : ListPageController<InvoicePrintTemplate>
    {
        /// <summary>
        /// Rights for this page are checked against function 1294.
        /// </summary>
        protected override string GetFuncId()
        {
            return "1294";
        } 

        #region 各种默认处理

        protected override object OnLoadPage(InvoicePrintTemplate entity)
        {
            // Splits the printable fields by PrintItemType 1, 2 and 3 into three tables; each type
            // needs at least one row, since CopyToDataTable throws on an empty sequence.
            DataTable dt  = InvoicePrintItemBiz.Proxy.GetPrintItem();
            //采购
            DataTable InvoiceTb = dt.AsEnumerable().Where(a => BaseUtil.VarToStr(a["PrintItemType"]).Trim() == "1").CopyToDataTable();
            //销售
            DataTable ProdDailyReportTb = dt.AsEnumerable().Where(a => BaseUtil.VarToStr(a["PrintItemType"]).Trim() == "2").CopyToDataTable();
            DataTable ProdDailyReportItemTb = dt.AsEnumerable().Where(a => BaseUtil.VarToStr(a["PrintItemType"]).Trim() == "3").CopyToDataTable();
            return new
            {
                invoice = InvoiceTb,
                report = ProdDailyReportTb,
                item = ProdDailyReportItemTb
            };
        }

        /// <summary>
        /// New templates start as the default, with detail rows 25 high and BranchGrantFlag "0".
        /// </summary>
        protected override void OnNewEntity(InvoicePrintTemplate entity)
        {
            entity.BranchGrantFlag = "0";
            entity.DetailItemRowHeight = 25;

            entity.DefaultValue = true;

        }

        protected override void OnLoadEntity(InvoicePrintTemplate entity)
        {
            // Only templates without saved JSON have it rebuilt, so their fonts, positions and
            // text come from parsing Context.
            if (string.IsNullOrEmpty(entity.HeaderSetting)) {
                entity.HeaderSetting = this.contextToHeaderSetting(entity.Context);
            }
            
        }

        protected override void OnSaveEntity(InvoicePrintTemplate entity)
        {
            if (entity.IsNewEntity)
            {
                // A new template's Id comes from the sheet number generator with prefix "TP".
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("TP", "00");
            }
            // Context is always regenerated from HeaderSetting, so script content not reflected in
            // the JSON is replaced.
            entity.Context = this.headerSettingToContext(entity.HeaderSetting);
        }

        protected override void OnSaveAfter(InvoicePrintTemplate entity)
        {
            if (entity.DefaultValue == true)
            {
                //把其他模板的设为不选中
                PelmeRa.Bll.EntityBiz<InvoicePrintTemplateBiz, InvoicePrintTemplate>.Proxy.UpdateDefaultTemplate(entity.Id);
            }
        }


        /// <summary>
        /// 转换页面的打印设置为打印控件需要的 Context
        /// </summary>
        /// <param name="headerSetting"></param>
        /// <returns></returns>
        public string headerSettingToContext(string headerSetting)
        {
            // Every script starts with PRINT_INIT; each item then adds one ADD_PRINT_TEXTA(id,
            // top, left, width, height, text) call followed by its own SET_PRINT_STYLEA calls.
            string context = "LODOP.PRINT_INIT(\"\");";
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            var menu = serializer.Deserialize<List<PrintItem>>(headerSetting);
            foreach (PrintItem item in menu)
            {
                string textCall = "";
                string infoId = "";
                // Free text labels get the fixed id "a" and 10 extra width; fields get "type@id".
                // Y and X are truncated, so a type 1 field Qty at X 100.7, Y 20, size 80 by 20,
                // showing "数量" yields ADD_PRINT_TEXTA("1@Qty",20,100,80,20,"数量"). Text passes
                // through JavaScriptStringEncode, so quotes and backslashes are escaped and null
                // becomes empty.
                if (item.printItemType == "LabelCalss")
                {
                    infoId = "a";

                    textCall = string.Format("LODOP.ADD_PRINT_TEXTA(\"{0}\",{1},{2},{3},{4},\"{5}\");", infoId, (int)item.Y, (int)item.X, item.width + 10, item.height, ToScriptString(item.value));
                }
                else
                {
                    infoId = item.printItemType + "@" + item.printItemId;
                    textCall = string.Format("LODOP.ADD_PRINT_TEXTA(\"{0}\",{1},{2},{3},{4},\"{5}\");", ToScriptString(infoId), (int)item.Y, (int)item.X, item.width, item.height, ToScriptString(item.value));
                }


                // 字体
                string styleText = "";
                // Style calls are written only for a set font name, a positive size, bold and
                // italic; otherwise no call is written.
                if (!string.IsNullOrEmpty(item.fontFamly))
                {
                    styleText += string.Format("LODOP.SET_PRINT_STYLEA(0,\"FontName\",\"{0}\");", ToScriptString(item.fontFamly));
                }
                if (item.fontSize > 0)
                {
                    styleText += string.Format("LODOP.SET_PRINT_STYLEA(0,\"FontSize\",{0});", item.fontSize);
                }
                if (item.bold)
                {
                    styleText += string.Format("LODOP.SET_PRINT_STYLEA(0,\"Bold\",1);");
                }
                if (item.italic)
                {
                    styleText += string.Format("LODOP.SET_PRINT_STYLEA(0,\"Italic\",1);");
                }
                context = context + textCall + styleText;
            }
            return context;
        }

        private static string ToScriptString(string value)
        {
            return System.Web.HttpUtility.JavaScriptStringEncode(value ?? "");
        }

        /// <summary>
        /// 转换打印设置 context 为 页面格式的 headerSetting
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public string contextToHeaderSetting(string context)
        {
            // Splitting on ");" leaves one call per piece without its closing text. An
            // ADD_PRINT_TEXTA starts a new item and flushes the previous one, and style calls
            // before the first item are ignored.
            string[] contextItems = context.Split(new string[] { ");" }, StringSplitOptions.RemoveEmptyEntries);
            List<PrintItem> printItems = new List<PrintItem>();
            PrintItem printItem = null;
            foreach (string scriptCall in contextItems)
            {
                if (scriptCall.Contains( "LODOP.ADD_PRINT_TEXTA" ))
                {
                    // LODOP.ADD_PRINT_TEXTA("sheetId",0,0,width,height,"textContent");
                    if (printItem != null)
                    {
                        printItems.Add(printItem);
                        printItem = null;
                    }
                    printItem = new PrintItem();
                    string[] p = scriptCall.Replace("LODOP.ADD_PRINT_TEXTA(", "").Replace("); ", "").Split(',');
                    // Needs all six arguments, otherwise the item keeps no values. An id with '@'
                    // after its first character splits into type and field id (normalResizable);
                    // any other id becomes a LabelCalss label (customFiled). Quotes are stripped
                    // from id and text; argument 1 is top (Y) and 2 is left (X).
                    if (p.Length > 5)
                    {
                        p[0] = p[0].Replace("\"", "");
                        printItem.printItemId =  p[0].IndexOf("@") > 0 ? p[0].Split('@')[1] : p[0];
                        printItem.printItemType = p[0].IndexOf("@") > 0 ? p[0].Split('@')[0] : "LabelCalss";
                        printItem.value = p[5].Replace("\"", "");
                        printItem.text = p[5].Replace("\"", "");
                        printItem.offX = 30;
                        printItem.offY = 20;
                        printItem.option = "add";
                        printItem.isShow = true;
                        printItem.type = p[0].IndexOf("@") > 0 ? "normalResizable" : "customFiled";
                        printItem.width = BaseUtil.VarToFloat(p[3]);
                        printItem.height = BaseUtil.VarToFloat(p[4]);
                        printItem.X = BaseUtil.VarToFloat(p[2]);
                        printItem.Y = BaseUtil.VarToFloat(p[1]);
                        // These font defaults hold until a later FontName or FontSize call for the
                        // same item overrides them.
                        printItem.fontFamly = "STSong"; // 默认宋体
                        printItem.fontSize = 9; // 默认 wordSize 9
                        printItem.fontSizeUnit = "pt";
                    }
                }
                else if (scriptCall.Contains("LODOP.SET_PRINT_STYLEA") && printItem != null)
                {
                    if (scriptCall.Contains("FontName"))
                    {
                        // LODOP.SET_PRINT_STYLEA(0,"FontName","宋体");
                        string[] p = scriptCall.Replace("LODOP.SET_PRINT_STYLEA(", "").Replace("); ", "").Split(',');
                        if (p.Length > 2)
                        {
                            printItem.fontFamly = p[2].Replace("\"", "");
                        }
                    }
                    else if (scriptCall.Contains("FontSize") || scriptCall.Contains("fontSize"))
                    {
                        // LODOP.SET_PRINT_STYLEA(0,"FontSize",9);
                        string[] p = scriptCall.Replace("LODOP.SET_PRINT_STYLEA(", "").Replace("); ", "").Split(',');
                        if (p.Length > 2)
                        {
                            printItem.fontSize = BaseUtil.VarToFloat(p[2]);
                        }
                    }
                    else if (scriptCall.Contains("LODOP.SET_PRINT_STYLEA(0,\"Bold\",1)"))
                    {
                        // Bold and italic are recognised only in the exact form
                        // headerSettingToContext writes them.
                        printItem.bold = true;
                    }
                    else if (scriptCall.Contains("LODOP.SET_PRINT_STYLEA(0,\"Italic\",1)"))
                    {
                        printItem.italic = true;
                    }
                }

            }
            // The last item has no following ADD_PRINT_TEXTA to flush it, so it is added here.
            if (printItem != null)
            {
                printItems.Add(printItem);
                printItem = null;
            }
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Serialize(printItems);
        }
        #endregion

        #region 数据验证

        protected override ObjResult OnValidate(InvoicePrintTemplate entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            if (entity.IsNewEntity)
            {
                if (PelmeRa.Bll.EntityBiz<CustomerGradeBiz, CustomerGrade>.Proxy.IsExistId(entity.Id))
                {
                    result.Msg = "等级编码已经存在！";
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }

        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            string msg;
            if (!PelmeRa.Bll.EntityBiz<CustomerGradeBiz, CustomerGrade>.Proxy.CheckDelete(id, out msg))
            {
                result.Msg = msg;
                return result;
            }
            result.Status = 1;
            return result;
        }
        #endregion

    }

    //采购入库单，销售日报表，销售日报明细的打印字段
    public class PrintItem
    {
        public string printItemId { get; set; }

        /// <summary>
        /// Field group type, or LabelCalss for free text labels, which headerSettingToContext
        /// writes with the fixed id "a".
        /// </summary>
        public string printItemType { get; set; }

        public string value { get; set; }

        public string text { get; set; }

        public string option { get; set; }

        /// <summary>
        /// offX and offY are set to 30 and 20 when items are rebuilt from a script.
        /// </summary>
        public double offX { get; set; }

        public double offY { get; set; }

        public bool isShow { get; set; }

        /// <summary>
        /// Set to normalResizable for type@id fields and customFiled for labels when rebuilt from a
        /// script.
        /// </summary>
        public string type { get; set; }

        public double width { get; set; }

        public double height { get; set; }

        /// <summary>
        /// X is the left and Y the top position; both are truncated to whole numbers when written
        /// to the script.
        /// </summary>
        public double X { get; set; }

        public double Y { get; set; }

        public string fontFamly { get; set; }

        /// <summary>
        /// Only a positive size is written to the script; fontSizeUnit is set to pt when parsed.
        /// </summary>
        public double fontSize { get; set; }

        public string  fontSizeUnit { get; set; }
         
        public bool bold { get; set; }

        public bool italic { get; set; }
    }
}
