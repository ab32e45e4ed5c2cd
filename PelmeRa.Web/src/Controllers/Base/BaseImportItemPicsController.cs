/*
 * Handles a posted zip of product pictures: it saves the first uploaded file under the site's
 * Upload folder, extracts it into a folder named after the archive, and walks that folder
 * recursively to collect every file path in listFileNames. Non-image files are deleted, and each
 * remaining picture is read into memory, keyed by its file name without extension, which is
 * treated as the item id. For each id whose item exists, a picture record is inserted or updated
 * and its bytes are stored. The method returns an anonymous object where code 0 means success and
 * code 1 carries an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Aspose.Cells;

using System.Web.Http;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using System.IO;
using System.Data.OleDb;

using ICSharpCode.SharpZipLib.Zip;
namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 批量导入商品图片
    /// </summary>
    public class BaseImportItemPicsController : ApiController
    {

        /// <summary>
        /// 图片文件名（不包含后缀名）集合，用于构建sql
        /// </summary>
        private List<string> listFileNames = new List<string>();

        /// <summary>
        /// 批量导入
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public Object Import()
        {
            // Only files[0] is processed; any further uploaded files are ignored.
            HttpFileCollection files = HttpContext.Current.Request.Files;
            if (files.Count == 0)
                return new { code = 1, message = "请上传文件。" };
            else
                CreateUploadDirectoryIfNotExists();

            // Path.GetFileName drops any client-side directory, so "C:\x\pics.zip" is saved as
            // Upload\pics.zip.
            string zipFilePathName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload", Path.GetFileName(files[0].FileName));//压缩文件路径

            //压缩后的文件名
            int beginIndex = zipFilePathName.LastIndexOf(@"\") + 1;
            int extensionIndex = zipFilePathName.LastIndexOf(@".") + 1;
            string filenameWithExtension = zipFilePathName.Substring(beginIndex, zipFilePathName.Length - beginIndex);
            // Drops the last four characters, so "pics.zip" gives the extraction folder name
            // "pics".
            string filenameWithoutExtension = zipFilePathName.Substring(beginIndex, zipFilePathName.Length - (beginIndex + 4));

            // With "pics.zip" this yields "zip". A name without a dot gives an index of 0, so the
            // whole path becomes the extension and fails the check.
            string extension = zipFilePathName.Substring(extensionIndex, zipFilePathName.Length - extensionIndex);
            if (extension.ToUpper() != "ZIP")
                return new { code = 1, message = "请确定上传的是zip格式的文件。" };

            byte[] buffer = new byte[files[0].ContentLength];
            files[0].InputStream.Read(buffer, 0, files[0].ContentLength);
            File.WriteAllBytes(zipFilePathName, buffer);

            Dictionary<string, ItemPictureInfo> dictionary = new Dictionary<string, ItemPictureInfo>();

            string zipFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload", filenameWithExtension);//压缩文件路径
            string unZipFolderName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload", filenameWithoutExtension);

            // Extraction must finish before GetFileNames scans the target folder.
            CommonUtil.ExtractPackFile(zipFilePath, unZipFolderName, null);
            GetFileNames(unZipFolderName);
            foreach (string f in listFileNames)
            {
                string entryExtension = Path.GetExtension(f).ToUpper();
                if (entryExtension != ".JPG" && entryExtension != ".GIF" && entryExtension != ".PNG" && entryExtension != ".BMP")
                {
                    // The path stays in listFileNames. Its later File.Exists check fails, so the
                    // deleted file is skipped without being removed from the list.
                    File.Delete(f);
                }
            }
            // Counts all extracted files, deleted ones included, so an archive holding only
            // non-images still gets past this check.
            if (listFileNames.Count == 0)
            {
                return new { code = 1, message = "没有可以导入的图片文件。" };
            }
            else
            {
                foreach (string f in listFileNames)
                {
                    //索引
                    int beginIndexPath = f.LastIndexOf(@"\") + 1;
                    int extensionIndexPath = f.LastIndexOf(@".") + 1;
                    // Removes a four-character extension, which holds for the four types accepted
                    // here, so "...\pics\A01.jpg" gives the key "A01".
                    string fileName = f.Substring(beginIndexPath, f.Length - beginIndexPath - 4);
                    string extensionPath = f.Substring(extensionIndexPath, f.Length - extensionIndexPath).ToUpper();
                    if (extensionPath == "JPG" || extensionPath == "GIF" || extensionPath == "PNG" || extensionPath == "BMP")
                    {
                        if (File.Exists(f))
                        {
                            ItemPictureInfo itemPictureInfo = new ItemPictureInfo();
                            itemPictureInfo.PicFile = f;
                            using (FileStream stream = File.OpenRead(f))
                            {
                                // The first file met for a name wins. A01.jpg and a later A01.png
                                // in a subfolder keep only A01.jpg, because GetFileNames lists a
                                // folder's files before its subfolders.
                                if (!dictionary.ContainsKey(fileName))
                                {
                                    int length = (int)stream.Length;
                                    byte[] binary = new byte[length];
                                    stream.Read(binary, 0, length);
                                    itemPictureInfo.PicBytes = binary;
                                    dictionary.Add(fileName, itemPictureInfo);
                                }
                            }
                        }
                    }
                }
            }
            if (dictionary.Count > 0)
            {
                foreach (var d in dictionary)
                {
                    string itemId = d.Key;

                    ItemPictureInfo pictureInfo = d.Value;
                    ItemPic itempic = new ItemPic
                    {
                        HTMLPric = pictureInfo.PicFile,
                        ItemId = itemId,
                        Memo = "批量导入图片"
                    };

                    //截取Upload后面剩余的字符串
                    if (itempic.HTMLPric.IndexOf(@"\Upload\") > 0)
                    {
                        // Trims the absolute path to start at the Upload segment, so
                        // "D:\site\Upload\pics\A01.jpg" becomes "\Upload\pics\A01.jpg". A path
                        // already starting there (index 0) is left unchanged.
                        itempic.HTMLPric = itempic.HTMLPric.Substring(itempic.HTMLPric.IndexOf(@"\Upload\"));
                    }

                    // Ids that match no existing item fall through both branches and are skipped
                    // silently. The response still reports success.
                    if (ItemPicBiz.Proxy.SearchById(itemId) == null && ItemBiz.Proxy.IsExistId(itemId))
                    {
                        //不存在则插入 
                        ItemPicBiz.Proxy.Insert(itempic);
                        // Passes itempic.FlowId as read after Insert, so the bytes are stored
                        // against the record just inserted.
                        ItemPicBiz.Proxy.UpPicture(itempic.FlowId, pictureInfo.PicBytes);
                    }
                    else if (ItemPicBiz.Proxy.SearchById(itemId) != null && ItemBiz.Proxy.IsExistId(itemId))
                    {
                        //存在则修改
                        double flowId = ItemPicBiz.Proxy.GetFlowId(itemId);
                        // The update path stores the bytes under the existing record's FlowId,
                        // fetched before the update.
                        ItemPicBiz.Proxy.UpdateHTMLPric(itempic.HTMLPric, itemId, true);
                        ItemPicBiz.Proxy.UpPicture(flowId, pictureInfo.PicBytes);
                    }
                }
            }
            return new { code = 0, message = "批量导入成功。" };
        }

        /// <summary>
        /// Recursive depth-first walk that appends every file path once, handling a folder's files
        /// before its subfolders. A missing directory adds nothing.
        /// </summary>
        private void GetFileNames(string targetDirPath)
        {
            if (Directory.Exists(targetDirPath))
            {
                string[] dirs = Directory.GetDirectories(targetDirPath);
                string[] files = Directory.GetFiles(targetDirPath);
                if (files.Length != 0)
                {
                    foreach (string f in files)
                    {
                        if (!listFileNames.Contains(f))
                        {
                            listFileNames.Add(f);
                        }
                    }
                }
                if (dirs.Length != 0)
                {
                    foreach (string p in dirs)
                    {
                        GetFileNames(p);
                    }
                }
            }
        }

        ///<summary>
        ///创建上传文件目录
        ///<summary>
        ///<returns>void<returns>
        private void CreateUploadDirectoryIfNotExists()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }

    /// <summary>
    /// Holds one picture's extracted file path and its bytes, collected before the database writes.
    /// </summary>
    public class ItemPictureInfo
    {
        public string PicFile { get; set; }

        public byte[] PicBytes { get; set; }
    }
}
