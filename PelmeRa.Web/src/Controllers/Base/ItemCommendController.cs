/*
 * Maintains product recommendation records through the list-page base controller, which calls
 * these hooks to get the function id, default new records, filter the list and validate before
 * saving. Picture paths travel as one comma-joined string. Loading joins the item's picture rows
 * into PicNames, and saving calls the delete methods for view status and pictures, then reinserts
 * pictures from that string. Upload stores a posted file as a GUID-named .jpg under
 * Upload/TextEditor, and LoadItemCommendInfo records a view for the session user before returning
 * display-ready fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using System.IO;
using System.Data;
using PelmeRa.Web.Models;
using System.Web.Http;
using System.Web;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 商品推荐维护控制
    /// </summary>
    public class ItemCommendController : ListPageController<ItemCommend>
    {
        protected override string GetFuncId()
        {
            return "0126";
        }

        protected override void OnNewEntity(ItemCommend entity)
        {
            entity.OnShelfFlag = true;
        }

        /// <summary>
        ///  过滤查询条件
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            // The always-true " 1=1 " lets each AndQDoubleLike call append its clause with AND,
            // whether or not an earlier clause was added.
            string filter = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref filter, "a.ItemId", BaseUtil.VarToStr(obj.ItemId));
            SqlUtil.AndQDoubleLike(ref filter, "b.Name", BaseUtil.VarToStr(obj.ItemName));
            return filter;
        }

        /// <summary>
        /// 校验实体数据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(ItemCommend entity)
        {
            // Status stays 0 on every failing branch and only becomes 1 at the end, so the message
            // of the first failed check is the one returned.
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            //新增时检索商品是否存在
            if (entity.IsNewEntity && ItemCommendBiz.Proxy.IsExistBarcode(entity.ItemId))
            {
                result.Msg = "商品编码已经存在。";
                return result;
            }
            //检索开始和结束日期
            if (entity.BeginDate != DateTime.MinValue && entity.EndDate == DateTime.MinValue)
            {
                result.Msg = "存在开始日期，结束日期不能为空。";
                return result;
            }
            // When both dates are unset they compare equal and pass. A begin date one day after
            // the end date gives a positive result and is rejected.
            if (DateTime.Compare(entity.BeginDate, entity.EndDate) > 0)
            {
                result.Msg = "开始日期不能大于结束日期。";
                return result;
            }
            result.Status = 1;
            return result;
        }


        /// <summary>
        /// 临时存了多张图片路径
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(ItemCommend entity)
        {
            List<ItemPictures> pics = ItemPicturesBiz.Proxy.GetAllItemPicturesFromItemId(entity.ItemId);
            if (pics != null && pics.Count > 0)
            {
                // Commas join the paths because OnSaveEntity splits on the same character, so a
                // path that contained a comma would come back as two entries.
                entity.PicNames = string.Join(",", pics.Select(i => i.ItemPicture));
            }
        }

        /// <summary>
        /// 临时存了多张图片路径
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(ItemCommend entity)
        {
            //1、先清除图片表和状态表数据
            ItemCommendBiz.Proxy.DeleteItemViewStatus(entity.ItemId);
            // The deletes run before the empty check, so saving with an empty PicNames leaves the
            // item with no picture rows.
            ItemPicturesBiz.Proxy.DeleteFromItemId(entity.ItemId);
            //2、更新图片表
            if (string.IsNullOrEmpty(entity.PicNames))
                return;
            // Split keeps empty entries, so "a.jpg,,b.jpg" yields three items, the middle one
            // empty.
            List<string> pics = entity.PicNames.Split(new char[] { ',' }).ToList();
            ItemPicturesBiz.Proxy.InsertItemPictures(entity.ItemId, pics);
        }

        /// <summary>
        /// 文本编辑器上传图片
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object Upload()
        {
            HttpFileCollection files = HttpContext.Current.Request.Files;
            if (files.Count > 0)
            {
                // Only the first posted file is read. Any other files in the request are ignored.
                byte[] data = new byte[files[0].ContentLength];
                files[0].InputStream.Read(data, 0, files[0].ContentLength);
                string imgGuid = Guid.NewGuid().ToString();
                // The name always ends in .jpg whatever was uploaded. The returned file_path is
                // this bare name, without the directory.
                string fileName = string.Format("{0}.jpg", imgGuid);
                #region 确保目录存在

                // File.WriteAllBytes does not create missing folders, so the directory must exist
                // before the write below.
                CreateTextEditorDirectoryIfNotExists();

                #endregion

                File.WriteAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload", "TextEditor", fileName), data);

                return new { success = true, file_path = fileName };
            }
            else
            {
                return new { success = false, msg = "请选择文件。" };
            }
        }

        private void CreateTextEditorDirectoryIfNotExists()
        {
            // This path must stay the same as the one Upload writes to.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload", "TextEditor");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// 加载商品基本资料
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object LoadItemCommendInfo(string itemId)
        {
            //增加浏览次数
            ItemCommendBiz.Proxy.AddItemViewStatus(itemId, Sess.User.ID);
            //返回浏览数据
            ItemCommend item = ItemCommendBiz.Proxy.Load(itemId);
            List<ItemPictures> pictures = ItemPicturesBiz.Proxy.GetAllItemPicturesFromItemId(itemId);
            // The stored value is a code digit from "0" to "3" that is swapped for its label. Any
            // other value is shown unchanged.
            switch (item.ItemStatusName)
            {
                case "0":
                    item.ItemStatusName = "正常";
                    break;
                case "1":
                    item.ItemStatusName = "预淘汰";
                    break;
                case "2":
                    item.ItemStatusName = "淘汰";
                    break;
                case "3":
                    item.ItemStatusName = "新品";
                    break;
            }
            return new
            {
                data = new
                {
                    itemName = item.ItemName,
                    barcode = item.Barcode,
                    brandName = item.BrandName,
                    clsName = item.ClsName,
                    itemStatus = item.ItemStatusName,
                    size = item.Size,
                    retailPrice = "￥" + item.RetailPrice.ToString("f2"),
                    vipPrice = "￥" + item.VipPrice.ToString("f2"),
                    contentDetail = BaseUtil.VarToStr(item.ContentDetail).Replace("?", "&nbsp;"),
                    pics = pictures.Select(i => i.ItemPicture)
                }
            };
        }
    }
}
