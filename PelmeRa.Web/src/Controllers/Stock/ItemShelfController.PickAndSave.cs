/*
 * Handles picking an item for a shelf, checking shelf entities before save and delete, preparing
 * them for save, and importing shelves from an uploaded file. GetPickData asks the item layer for
 * barcode matches first and falls back to the item pick list only when there are none, writing any
 * single chosen item Id back into the query parameters. OnValidate and OnDeleteValidate build an
 * ObjResult whose Status stays 0 with a message until every check passes, then becomes 1.
 * OnSaveEntity gives new shelves a UniquenessStr and stamps the shelf Id and that string on each
 * detail row. DoBatchImport stores the column settings in the session, reads the file rows and
 * passes them to a preview check.
 */
using ElleRio;
using ZalvoRa.Core;
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using LanteTec.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;
using System.Security.Cryptography;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 商品陈列货架控制器。
    /// </summary>
    public partial class ItemShelfController : TreePageController<ItemShelf>
    {

        #region 基类虚方法重写

        /// <summary>
        /// 获取选取的数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected virtual object GetPickData(dynamic obj)
        {
            // The query's FieldValue is the key looked up by GetItemIdBarcode below.
            string id = obj.QueryParam.FieldValue;
            PagedList resultList = new PagedList();

            //1、检查此商品是否有对应的唯一码
            DataTable dt = PelmeRa.Bll.ItemBiz.Proxy.GetItemIdBarcode(id, false, "", "");
            // Any barcode match ends the method here with TotalCount 1 and no data list, so the
            // pick list is not queried.
            if (dt.Rows.Count > 0)
            {

                // Id is filled in only when no returned row has flag "1"; if any row has it, Id is
                // left unchanged.
                resultList.TotalCount = 1;
                // 只有不是新增商品的这种情况不弹窗
                if (dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList().Count <= 0)
                    obj.QueryParam.Id = dt.Rows[0]["Id"];
                return resultList;
            }

            //2、跳转至选择界面
            resultList = new PelmeRa.Web.Controllers.Pick.ItemPickController().GetListData(obj);
            // DataList can be a DataTable or an IList<Item>, and the type name picks which cast to
            // use.
            if (resultList.DataList.GetType().Name == "DataTable")
            {
                DataTable pickedTable = (DataTable)resultList.DataList;
                // Id is set only for exactly one row; with zero or several rows the list is
                // returned and Id is left as it was.
                if (pickedTable.Rows.Count == 1)
                {
                    obj.QueryParam.Id = pickedTable.Rows[0]["Id"];
                }
            }
            else
            {
                IList<Item> pickedItems = (IList<Item>)resultList.DataList;
                if (pickedItems.Count == 1)
                {
                    obj.QueryParam.Id = pickedItems[0].Id;
                }
            }
            return resultList;
        }


        /// <summary>
        /// 长度判断
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        private bool LenValidate(string txt, int maxLength)
        {
            // The length is counted in gb2312 bytes, so a Chinese character counts as two; for
            // example "货架A1" is 2*2+2 = 6 bytes.
            int length = System.Text.Encoding.GetEncoding("gb2312").GetBytes(BaseUtil.VarToStr(txt)).Length;
            // A maxLength of zero or less turns the limit off.
            if (maxLength > 0 && length > maxLength)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 验证货架实体
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(ItemShelf entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;

            // Checks run in order and the first failure's message is returned with Status still 0.
            if (!LenValidate(entity.Id, 20))
            {
                result.Msg = "货架编号长度不能超过20位字符（10个汉字）。";
                return result;
            }

            if (!LenValidate(entity.Name, 100))
            {
                result.Msg = "货架名称长度不能超过100位字符（50个汉字）。";
                return result;
            }

            if (!LenValidate(entity.Memo,100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }

            if (string.IsNullOrEmpty(entity.Id))
            {
                result.Msg = "货架编号不能为空。";
                return result;
            }
            // The duplicate-Id check runs only for new shelves and is scoped to the shelf's
            // branch.
            if (entity.IsNewEntity)
            {
                if (PelmeRa.Bll.ItemShelfBiz.Proxy.IsExistShelfId(entity.BranchId, entity.Id))
                {
                    result.Msg = "货架编号已经存在";
                    return result;
                }
            }
            
            string errMsg = string.Empty;
            // Every detail is checked and the messages are joined, so all duplicate items are
            // reported at once rather than only the first.
            foreach (ItemShelfEntry detail in entity.Details)
            {
               
                if (PelmeRa.Bll.ItemShelfEntryBiz.Proxy.IsExistShelfIdItemId(entity.Id, detail.ItemId, entity.UniquenessStr, entity.BranchId))
                {
                    errMsg += string.Format("商品[{0}]{1}在此货架中已存在。", detail.ItemId, detail.ItemName);
                }
            }
            if (!string.IsNullOrEmpty(errMsg))
            {
                result.Msg = errMsg;
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 删除前验证
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnDeleteValidate(string id)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;

            ItemShelf model;
            // The in-use check uses the loaded shelf's Id and BranchId, not just the id passed in.
            model = ItemShelfBiz.Proxy.Load(id);

            if (PelmeRa.Bll.ItemShelfBiz.Proxy.IsUsed(model.Id, model.BranchId))
            {
                result.Msg = "商品陈列货架已被引用，无法删除。";
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(ItemShelf entity)
        {
            // A missing name is stored as an empty string.
            if (string.IsNullOrEmpty(entity.Name))
                entity.Name = "";

            if (entity.IsNewEntity)
            {
                // Only new shelves get a sheet number, built from the "CB" argument and the
                // branch; existing shelves keep theirs.
                entity.UniquenessStr = PelmeRa.Bll.MiscBiz.Proxy.GetSheetNo("CB",entity.BranchId);
            }
            
            // Each detail gets the shelf Id and UniquenessStr so it is linked to this shelf.
            foreach (ItemShelfEntry detail in entity.Details)
            {
                detail.ItemShelfId = entity.Id;
                detail.UniquenessStr = entity.UniquenessStr;
            }

            
        }


        #region 商品编号批量导入
        /// <summary>
        /// 批量导入货架
        /// </summary>
        [HttpPost]
        public object DoBatchImport()
        {
            #region 获取参数
            string editCols = HttpContext.Current.Request["editCols"];//编号构成参数
            // The column settings are read from the editCols JSON and kept in the session under
            // "EditColList".
            EditColList = JsonConvert.DeserializeObject<List<EditCols>>(editCols);

            this.SessionExt().Set("EditColList", EditColList);//存储在session

            ImportParam = HttpContext.Current.Request["importParam"];

            //标题名称
            PageTitle = HttpContext.Current.Request["PageTitle"];


            string mapPath = HttpContext.Current.Server.MapPath("~");


            HttpFileCollection files = HttpContext.Current.Request.Files;

            string fileExtension = string.Empty;
            // ValidateFile sets fileExtension through ref and returns "" when the upload passes;
            // any other text is sent back as the response.
            string validateMsg = ValidateFile(files, ref fileExtension);
            if (validateMsg != "")
            {
                return validateMsg;
            }

            //读取Excel文件的内容
            List<string> records = null;
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Excel rows come back as strings joined with ',', with '`' passed as the second
                // separator character.
                records = ExcelHelper.ReadExcelFileAsStringList(files[0].InputStream, ',', '`');
            }
            else if (fileExtension.Equals(".txt"))
            {
                records = TxtUtil.ReadTxtFileAsStringList(files[0].InputStream);
                //txt文本格式制表符
                for (int i = 0; i < records.Count(); i++)
                {
                    // Tabs become commas so text rows split the same way as Excel rows.
                    if (records[i].Contains("\t"))
                    {
                        records[i] = records[i].Replace("\t", ",");
                    }
                }
            }
            else
            {
                // Any other extension throws instead of returning a message.
                throw new InvalidOperationException(string.Format("不受支持的文件类型：{0}，请上传Excel文件(.xls, .xlsx)或文本文件(.txt)。", fileExtension));
            }
            // An empty file returns a message with count 0.
            if (records.Count == 0) //文件内容为空
            {
                return new { validateMessage = "此文件内容为空。", count = 0 };
            }

            //读取文件的列数
            int currentColCount = records[0].Split(',').Length;


            //检查标题行是否正确
            string vitualErrMsg;

            // The count is the number of comma-separated fields in the first row, e.g. "A001,Shelf
            // 1,memo" gives 3; PreviewUploadedFile returns the validate message and outputs the
            // view message.
            return new
            {
                validateMessage = PreviewUploadedFile(records, PageTitle, out vitualErrMsg),
                viewMessage = vitualErrMsg,
                count = currentColCount
            };
            #endregion
        }
        #endregion
        #endregion

    }
}
