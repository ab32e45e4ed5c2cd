/*
 * Backs the receipt print template editor, which lists, creates, updates and deletes templates
 * through PosTemplateBiz, along with optional top and bottom pictures. Pictures take two steps.
 * UploadPic stores the file under Upload/temp and returns its URL. Create or Update then passes
 * that URL to SavePic, which checks both paths, stores the bytes through InsertPosTemplatePic and
 * copies the image to Upload/PosTemplatePic/{id}{position}.jpg. GetTemplateInfo reads a template
 * back for editing, turning its XML into JSON and into flag fields, and points the picture URLs at
 * those copied files.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Print;
using PelmeRa.Model.Print;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model.Print.PrintHelper;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Web;
using System.Web.Http;
using System.Data;
namespace PelmeRa.Web.Controllers.Print
{
    public class PrintTemplateController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "1210";
        }

        /// <summary>
        /// 查询
        /// </summary>
        [HttpPost]
        public List<PosTemplate> Query(QueryRequestModel model)
        {
            // Id 4 and the template named '不打印【外卖】' are left out of the list.
            string tmpsqlfilter = " Id != 4 and name !='不打印【外卖】' ";
            if (!string.IsNullOrEmpty(model.TemplateName))
            {
                // Single quotes in the typed name are doubled before it goes inside the LIKE
                // literal, so Bob's becomes '%Bob''s%'.
                tmpsqlfilter += " AND a.Name LIKE '%" + model.TemplateName.Replace("'", "''") + "%' ";
            }
            return PosTemplateBiz.Proxy.ListByParams(new EntityParams
            {
                SqlFilter = tmpsqlfilter
            });
        }


        /// <summary>
        /// 删除
        /// </summary>
        [HttpPost]
        public object Delete(string id)
        {
            if (PosTemplateBiz.Proxy.SelectPosTemplate(id).SysDefaultFlag == "1")
            {
                return new { success = false, msg = "系统默认模板不允许删除" };
            }
            PosTemplateBiz.Proxy.Delete(id);
            return new { success = true };
        }

        /// <summary>
        /// 新增
        /// </summary>
        [HttpPost]
        public object Create(UpdateRequestModel model)
        {
            if (string.IsNullOrEmpty(model.Name))
            {
                return new { success = false, msg = "名称不允许为空。" };
            }

            //比原来多了三位，为了区分新建立的模版和以前拷贝的模版
            if (model.Name.Length > 17)
            {
                return new { success = false, msg = "新模版名称长度不能超过17位。" };
            }

            // With the 17-character limit above, the three-character suffix "新模版" caps new names
            // at 20 characters, the same length that Import in PrintDownloadController trims to.
            model.Name = model.Name + "新模版";

            // Uniqueness is checked on the suffixed name, so an existing name without the suffix
            // does not clash.
            if (PosTemplateBiz.Proxy.IsExistName("", model.Name.VarToStr()))
            {
                return new { success = false, msg = "模板名称已经存在。" };
            }

            if (string.IsNullOrEmpty(model.Width))
            {
                return new { success = false, msg = "小票宽度不能为空。" };
            }


            // The template row is written first because SavePic needs the new Id.
            string templateId = PosTemplateBiz.Proxy.InsertPosTemplate(model.Name, model.Width,
            model.freshNotPrint, model.PrintAutoLine, model.PrintSalePriceDecimal,
            model.XML,model.evtatixTakeFlag,model.printCartFlag);

            // If either picture fails validation or saving, the template just created is deleted
            // and the exception is rethrown.
            try
            {
                SavePic(templateId, "Top", model.TopPicWidth, model.TopPicHeight, model.TopPicUrl);
                SavePic(templateId, "Bottom", model.BottomPicWidth, model.BottomPicHeight, model.BottomPicUrl);
            }
            catch
            {
                PosTemplateBiz.Proxy.Delete(templateId);
                throw;
            }
            return new { success = true };
        }

        /// <summary>
        /// 修改
        /// </summary>
        [HttpPost]
        public object Update(UpdateRequestModel model)
        {
            if (string.IsNullOrEmpty(model.Width))
            {
                return new { success = false, msg = "小票宽度不能为空。" };
            }

            // Here, unlike in Create, an exception from the update or from either picture becomes
            // the generic "保存失败" result instead of propagating.
            try
            {
                PosTemplateBiz.Proxy.UpdatePosTemplate(model.Id, model.Name, model.Width,
                    model.freshNotPrint, model.PrintAutoLine, model.PrintSalePriceDecimal,
                    model.XML,model.printCartFlag);
                SavePic(model.Id, "Top", model.TopPicWidth, model.TopPicHeight, model.TopPicUrl);
                SavePic(model.Id, "Bottom", model.BottomPicWidth, model.BottomPicHeight, model.BottomPicUrl);
            }
            catch (Exception ex)
            {
                return new { success = false, msg = "保存失败" };
            }
            return new { success = true };
        }

        /// <summary>
        /// 修改获取模版信息
        /// </summary>
        [HttpGet]
        public PrintTemplateModel GetTemplateInfo(string id)
        {
            var template = PosTemplateBiz.Proxy.SelectPosTemplate(id);
            // An empty PrintSalePriceDecimal is shown as "0".
            var model = new PrintTemplateModel()
            {
                Id = template.Id,
                Name = template.Name,
                SysDefaultFlag = template.SysDefaultFlag,
                TemplateWidth = template.TemplateWidth,
                freshNotPrint = template.FreshNotPrintPriceAndNum,
                PrintAutoLine = template.PrintAutoLine,
                PrintCartFlag = template.PrintCartFlag,
                PrintSalePriceDecimal = string.IsNullOrEmpty(template.PrintSalePriceDecimal) ? "0" : template.PrintSalePriceDecimal,
                EvtatixTakeFlag = template.EvtatixTakeFlag,
                EvtatixTakeFlagName = template.EvtatixTakeFlagName
            };

            var xmldoc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the stored XML are not
            // fetched during loading.
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(template.XML.Trim());
            // The XML is converted to JSON and parsed into a dynamic object so the client receives
            // the layout as JSON. The root may be NewDataSet or PrintDataSet, and whichever one is
            // present is used.
            var nodes = JsonConvert.DeserializeObject<object>(JsonConvert.SerializeXmlNode(xmldoc));
            model.TempateFormat = ((dynamic)nodes).NewDataSet ?? ((dynamic)nodes).PrintDataSet;

            InitData(model, template.XML);

            List<PosTemplatePic> picTemplates = PosTemplatePicBiz.Proxy.GetPicsByTemplate(id);
            var topPic = picTemplates.FirstOrDefault(a => a.Position == "Top");
            var bottomPic = picTemplates.FirstOrDefault(a => a.Position == "Bottom");

            // When the template has no pictures, heights default to 40 and widths follow the paper
            // width: 58mm gives 200, 76mm gives 250, 80mm gives 280, and any other value gives
            // 200. The 60 set first is always overwritten by the switch.
            if (picTemplates == null || picTemplates.Count == 0)
            {
                model.TopPicWidth = "60";
                model.BottomPicWidth = "60";
                model.TopPicHeight = "40";
                model.BottomPicHeight = "40";
                switch (model.TemplateWidth)
                {
                    case "58mm":
                        model.TopPicWidth = "200";
                        model.BottomPicWidth = "200";
                        break;
                    case "76mm":
                        model.TopPicWidth = "250";
                        model.BottomPicWidth = "250";
                        break;
                    case "80mm":
                        model.TopPicWidth = "280";
                        model.BottomPicWidth = "280";
                        break;
                    default:
                        model.TopPicWidth = "200";
                        model.BottomPicWidth = "200";
                        break;
                }
            }

            // A stored picture's own size takes precedence, and its URL points at the copy that
            // SavePic wrote under the template id and position.
            if (topPic != null)
            {
                model.TopPicHeight = topPic.PicHeight;
                model.TopPicWidth = topPic.PicWidth;
                model.TopPicUrl = string.Format("/Upload/PosTemplatePic/{0}Top.jpg", id);
            }

            if (bottomPic != null)
            {
                model.BottomPicHeight = bottomPic.PicHeight;
                model.BottomPicWidth = bottomPic.PicWidth;
                model.BottomPicUrl = string.Format("/Upload/PosTemplatePic/{0}Bottom.jpg", id);
            }

            return model;
        }

        //初始化data
        private void InitData(PrintTemplateModel model, string XML)
        {
            DataSet ds = XmlToData.CXmlToDataSet(XML);

            if (ds.Tables["top_empty"] != null)
            {
                if (ds.Tables["top_empty"].Select(" name='上空行' ").Length > 0)
                {
                    DataRow dr = ds.Tables["top_empty"].Select(" name='上空行' ").First();

                    // Two encodings are handled here. When the value is empty or "upEmpty", each
                    // row stands for one blank line, so the counts are the numbers of '上空行' and
                    // '下空行' rows; otherwise the '上空行' value itself is the count. Three '上空行' rows
                    // with empty values and one '下空行' row give up "3" and down "1".
                    if (dr["value"].ToString() == "" || dr["value"].ToString() == "upEmpty")
                    {
                        model.top_empty_up = ds.Tables["top_empty"].Select(" name='上空行' ").Count().ToString();
                        model.top_empty_down = ds.Tables["top_empty"].Select(" name='下空行' ").Count().ToString();
                    }
                    else
                    {
                        // The stored value is used as it is, and a missing '下空行' row means 0.
                        model.top_empty_up = dr["value"].ToString();
                        if (ds.Tables["top_empty"].Select(" name='下空行' ").Length > 0)
                        {
                            DataRow dr2 = ds.Tables["top_empty"].Select(" name='下空行' ").First();
                            model.top_empty_down = dr2["value"].ToString();
                        }
                        else
                        {
                            model.top_empty_down = "0";
                        }
                    }
                }
                else
                {
                    model.top_empty_up = "0";
                    model.top_empty_down = "0";
                }
            }
            else
            {
                model.top_empty_up = "0";
                model.top_empty_down = "0";
            }

            // The bottom table follows the same two encodings as top_empty. When the table exists
            // but has no '上空行' row, bottom_up and bottom_down are not assigned here.
            if (ds.Tables["bottom"] != null)
            {
                if (ds.Tables["bottom"].Select(" name='上空行' ").Length > 0)
                {
                    DataRow dr3 = ds.Tables["bottom"].Select(" name='上空行' ").First();
                    if (dr3["value"].ToString() == "" || dr3["value"].ToString() == "upEmpty")
                    {
                        model.bottom_up = ds.Tables["bottom"].Select(" name='上空行' ").Count().ToString();
                        model.bottom_down = ds.Tables["bottom"].Select(" name='下空行' ").Count().ToString();
                    }
                    else
                    {
                        model.bottom_up = dr3["value"].ToString();
                        if (ds.Tables["bottom"].Select(" name='下空行' ").Length > 0)
                        {
                            DataRow dr4 = ds.Tables["bottom"].Select(" name='下空行' ").First();
                            model.bottom_down = dr4["value"].ToString();
                        }
                        else
                        {
                            model.bottom_down = "0";
                        }
                    }
                }
            }
            else
            {
                model.bottom_up = "0";
                model.bottom_down = "0";
            }

            // Each dotted-line flag is "1" when a table of that name exists in the parsed XML and
            // "0" otherwise, whatever the table contains.
            model.PrintHeadDottedLine1 = ds.Tables["PrintHeadDottedLine1"] != null ? "1" : "0";
            model.PrintHeadDottedLine2 = ds.Tables["PrintHeadDottedLine2"] != null ? "1" : "0";
            model.PrintHeadDottedLine3 = ds.Tables["PrintHeadDottedLine3"] != null ? "1" : "0";
            model.PrintHeadDottedLine4 = ds.Tables["PrintHeadDottedLine4"] != null ? "1" : "0";
            model.PrintSaleDottedLine1 = ds.Tables["PrintSaleDottedLine1"] != null ? "1" : "0";
            model.PrintSaleDottedLine2 = ds.Tables["PrintSaleDottedLine2"] != null ? "1" : "0";
            model.PrintPayDottedLine1 = ds.Tables["PrintPayDottedLine1"] != null ? "1" : "0";
            model.PrintbottomDottedLine1 = ds.Tables["PrintbottomDottedLine1"] != null ? "1" : "0";
            model.PrintbottomDottedLine2 = ds.Tables["PrintbottomDottedLine2"] != null ? "1" : "0";
            model.PrintbottomDottedLine3 = ds.Tables["PrintbottomDottedLine3"] != null ? "1" : "0";
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        [HttpPost]
        public object UploadPic()
        {
            HttpFileCollection Files = HttpContext.Current.Request.Files;
            if (Files.Count > 0)
            {
                byte[] Data = new byte[Files[0].ContentLength];
                Files[0].InputStream.Read(Data, 0, Files[0].ContentLength);
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload", "temp");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // A fresh GUID name keeps uploads from overwriting each other, and the extension
                // is .jpg whatever was uploaded. The returned URL is what Create and Update later
                // pass to SavePic as picUrl.
                string fileName = string.Format("{0}.jpg", Guid.NewGuid().ToString());
                File.WriteAllBytes(Path.Combine(path, fileName), Data);
                return new { success = true, data = string.Format("/Upload/temp/{0}", fileName) };
            }
            return new { success = false, msg = "请选择文件。" };
        }

        /// <summary>
        /// 删除图片
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [HttpPost]
        public object DeletePic(string templateId, string type)
        {
            PosTemplateBiz.Proxy.DeletePosTemplatePic(templateId, type);
            return new { success = false };
        }

        private void SavePic(string templateId, string position, string picWidth, string picHeight, string picUrl)
        {
            // The pattern accepts digit strings with at least one non-zero digit: "40" and "040"
            // pass, while "0", "00" and "-5" fail.
            Regex regex = new Regex("^[0-9]*[1-9][0-9]*$");
            // With no URL the method returns at once, so sizes are not checked and nothing is
            // stored.
            if (string.IsNullOrEmpty(picUrl))
            {
                return;
            }
            if (string.IsNullOrEmpty(picHeight) || string.IsNullOrEmpty(picWidth))
            {
                throw new Exception("票头图片的宽和高不能为空。");
            }

            if (!regex.IsMatch(picHeight) || !regex.IsMatch(picWidth))
            {
                throw new Exception("票头图片的宽和高只能为正整数。");
            }

            // The URL is cut at its first "Upload" and rooted at the application, so
            // "/Upload/temp/x.jpg" becomes "~/Upload/temp/x.jpg". A URL without "Upload" makes
            // IndexOf return -1, and Substring then throws.
            string tempFile = "~/" + picUrl.Substring(picUrl.IndexOf("Upload"));
            string sourceFile = HttpContext.Current.Server.MapPath(tempFile);
            // The source must resolve inside ~/Upload and the target inside
            // ~/Upload/PosTemplatePic; a path whose ".." segments lead out of those folders raises
            // an exception.
            if (!IsUnderFolder(sourceFile, HttpContext.Current.Server.MapPath("~/Upload")))
            {
                throw new Exception("图片路径不正确。");
            }

            string tagFile = "~/Upload/PosTemplatePic/" + templateId + position + ".jpg";
            string targetFile = HttpContext.Current.Server.MapPath(tagFile);
            if (!IsUnderFolder(targetFile, HttpContext.Current.Server.MapPath("~/Upload/PosTemplatePic")))
            {
                throw new Exception("图片路径不正确。");
            }

            // The whole source file is read into memory because the same bytes go both to the
            // database and to the target copy.
            FileStream fileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read);
            byte[] fileBuffer = new byte[(int)fileStream.Length];
            fileStream.Read(fileBuffer, 0, fileBuffer.Length);
            fileStream.Close();
            fileStream.Dispose();

            // The database row is written before the file copy. Because the file name ends in the
            // position, the Top and Bottom pictures of one template get separate files.
            PosTemplateBiz.Proxy.InsertPosTemplatePic(templateId, Sess.User.ID, position, fileBuffer, picWidth, picHeight);

            string directory = Path.GetDirectoryName(targetFile);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // FileMode.Create replaces any earlier picture for the same template and position.
            using (FileStream fileWrite = new FileStream(targetFile, FileMode.Create, FileAccess.Write))
            {
                fileWrite.Write(fileBuffer, 0, fileBuffer.Length);
            }
        }

        private static bool IsUnderFolder(string path, string folder)
        {
            // GetFullPath resolves relative segments before comparing. The added trailing
            // separator makes a sibling such as Upload2 fail against Upload, and the comparison
            // ignores case. For the folder C:\site\Upload, the path C:\site\Upload\..\web.config
            // resolves to C:\site\web.config and returns false.
            string fullPath = Path.GetFullPath(path);
            string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

    }
}
