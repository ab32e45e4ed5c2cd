/*
 * Builds the product rows of a self-purchase detail grid and takes uploaded import files for that
 * grid. OnGetDataById starts from an empty table from GetTable and passes a semicolon-separated
 * list of keys to GetItemBySheetType. When a field value is present, that list is first resolved
 * through GetItemBarcodeInfo. Each key not already in the table is looked up through the item
 * proxy, and each match adds an ItemId/Barcode/ItemName row. When an import is flagged, the row's
 * PurchasePrice is read from uploaded lines kept in the session. DoBatchImport reads an Excel or
 * text upload into comma-joined lines and passes them to PreviewUploadedFile.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using System.Web.Http;
namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class SelfPurchaseItemController : TreePageController<DeliveryItemZC>
    {
        /// <summary>
        /// The table starts empty, so duplicate checks only cover rows added in this same call:
        /// "A;A" yields at most one row. A non-empty FieldValue switches on barcode resolution of
        /// the Id list.
        /// </summary>
        protected object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string type = queryParam.Id;
            string pageTitle = param.SheetType;
            string importParam = queryParam.FieldValue;
            bool isExists = false;
            if (!string.IsNullOrEmpty(importParam))
                isExists = true;
            DataTable table = GetTable();
            table = GetItemBySheetType(table, pageTitle, type, param, isExists);
            return table;
        }

        /// <summary>
        /// Scans rows one by one and returns false for a null or empty table. Deleted rows are
        /// skipped because reading their current values throws.
        /// </summary>
        private bool IsExistProduct(DataTable dt, string itemId)
        {
            bool isExistsFlag = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr.RowState != DataRowState.Deleted)
                    {
                        if (dr["ItemId"].ToString() == itemId)
                        {
                            isExistsFlag = true;
                            break;
                        }
                    }
                }
            }
            return isExistsFlag;
        }

        /// <summary>
        /// 给DataTable加入商品
        /// </summary>
        /// <param name="dt">DataTable表</param>
        /// <param name="sheetType">销售单类型</param>
        /// <param name="str_item">查询的字符串</param>
        /// <returns></returns>
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param, bool isInput)
        {
            StringBuilder errorTip = new StringBuilder();
            string supplierId = param.SupplierId;
            // The resolved string replaces the raw input before it is split into keys.
            if (isInput)
            {
                str_item = GetItemBarcodeInfo(str_item, sheetType, supplierId);
            }
            string sheetTypePara = param.Type;

            string[] arr = str_item.Split(';');
            bool isInputPrice = false;
            // Prices are filled only when IsImport is exactly true. A null or false value leaves
            // PurchasePrice unset.
            if (param.IsImport != null)
            {
                if (param.IsImport == true)
                {
                    isInputPrice = true;
                }
            }

            //导入进价集合
            List<string> uploadData = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID);
            for (int i = 0; i < arr.Length; i++)
            {
                // Keys are compared only against ItemId. A barcode key therefore matches an
                // existing row only if it equals that row's id.
                if (!IsExistProduct(dt, arr[i].Trim()))
                {
                    string errTip;
                    string inputValue = arr[i].Trim();
                    // This XML is an empty SelectItemParams document. Decoding it at the next step
                    // gives a default params object to fill in.
                    string sqlFilter =
                    "<?xml version='1.0' encoding='utf-16'?> \r\n" +
                    "                                                        <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n" +
                    "                                                        xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

                    EntityParams entityparams = new EntityParams();
                    entityparams.PagerInfo = new PagerInfo() { PageSize = 50, ActiveIndex = 0 };
                    entityparams.SqlFilter = sqlFilter;

                    SelectItemParams sp = StrUtil.DecodeParams(entityparams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
                    sp.SheetType = "ZC";
                    sp.SupplierId = "";
                    // If the input resolves to exactly one item, the filter uses that item's
                    // barcode, with single quotes doubled. Otherwise the raw input is turned into
                    // a filter by Share.GetValueToSql.
                    DataTable idBarcodeTable = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(inputValue, false, "", "");
                    if (idBarcodeTable.Rows.Count == 1)
                    {
                        sp.SQL = string.Format(" and Item.Barcode = '{0}'", Convert.ToString(idBarcodeTable.Rows[0]["Barcode"]).Replace("'", "''"));
                        sp.SupplierId = null;
                    }
                    else
                    {
                        sp.SQL = Share.GetValueToSql(inputValue);
                    }
                    DataTable ProtableList = new DataTable();
                    ProtableList = EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(entityparams.PagerInfo, sp);
                    // A key whose list query returns no rows is skipped without any error text.
                    if (ProtableList != null && ProtableList.Rows.Count > 0)
                    {
                        // The procedure runs as "ZC" only when param.Type is "ZC", and as "ZP"
                        // otherwise. It uses the current user's id, operating branch and the
                        // request's supplier.
                        ItemProc itemProc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc(sheetTypePara == "ZC" ? "ZC" : "ZP", Sess.User.ID, Sess.User.OperBranchId, string.Empty, null, supplierId, null, arr[i].Trim(), "0", 0, out errTip);

                        // Any error text is collected in errorTip, and no row is added for that
                        // key.
                        if (!string.IsNullOrEmpty(errTip) && errTip!="")
                        {
                            errorTip.Append(errTip);
                        }
                        else
                        {
                            DataRow productRow = dt.NewRow();
                            productRow["ItemId"] = itemProc.Id;
                            productRow["Barcode"] = itemProc.Barcode;
                            productRow["ItemName"] = itemProc.Name;
                            if (isInputPrice)
                            {
                                // Gets an empty string when no uploaded price matches.
                                productRow["PurchasePrice"] = GetImportPrice(uploadData, itemProc.Id, itemProc.Barcode);
                            }
                            dt.Rows.Add(productRow);
                        }
                    }

                }
            }
            return dt;
        }
        /// <summary>
        /// 获取导入进价
        /// </summary>
        /// <param name="uploadData"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        private string GetImportPrice(List<string> uploadData, string itemId, string barCode)
        {
            // Returns the second comma field of the first uploaded line containing
            // "itemId#barCode", formatted to four decimals. For example, "1001#6901234,12.5" for
            // item 1001 with barcode 6901234 gives "12.5000". The result is empty when there is no
            // data, no match, fewer than two fields, or a value that fails to parse.
            string price = string.Empty;
            if (uploadData == null || uploadData.Count <= 0)
            {
                return price;
            }
            string combine = itemId + "#" + barCode;
            // This is a substring match, so the first line that contains the pair wins.
            string value = uploadData.FirstOrDefault(o => o.IndexOf(combine) > -1);
            if (!string.IsNullOrEmpty(value))
            {
                string[] colData = value.Split(',');
                if (colData != null && colData.Length > 1)
                {
                    double tempPrice = 0;
                    if (double.TryParse(colData[1], out tempPrice))
                    {
                        price = tempPrice.ToString("f4");
                    }
                }
            }
            return price;
        }


        protected DataTable GetTable()
        {
            // The columns are added by name only, so each holds strings. FlowId is not filled by
            // the row-building code here.
            return new DataTable()
            {
                Columns ={
                   { "FlowId" }, 
                   { "ItemId" },
                   { "Barcode"},
                   { "ItemName"},
                   { "PurchasePrice"}
                         }
            };
        }
        /// <summary>
        /// 上传Excel文件要求此调用方法名为：DoBatchImport
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object DoBatchImport()
        {
            string editCols = HttpContext.Current.Request["editCols"];
            // The column layout from the request is stored in the session under "EditColList".
            EditColList = JsonConvert.DeserializeObject<List<EditCols>>(editCols);
            this.SessionExt().Set("EditColList", EditColList);

            ImportParam = HttpContext.Current.Request["importParam"];
            PageTitle = HttpContext.Current.Request["PageTitle"];

            HttpFileCollection files = HttpContext.Current.Request.Files;
            string ext = string.Empty;
            // ValidateFile sets ext. A non-empty result is sent back unchanged as the response.
            string valResult = ValidateFile(files, ref ext);
            if (valResult != "")
            {
                return valResult;
            }

            List<string> fileLines = null;
            // string.Equals compares ordinally, so ".XLS" in upper case falls through to the
            // unsupported-type branch.
            if (ext.Equals(".xls") || ext.Equals(".xlsx"))
            {
                // Cells are joined with ',' per row, with '`' passed as the second separator.
                fileLines = ExcelHelper.ReadExcelFileAsStringList(files[0].InputStream, ',', '`');
            }
            else if (ext.Equals(".txt"))
            {
                fileLines = TxtUtil.ReadTxtFileAsStringList(files[0].InputStream);
                // Tabs are replaced by commas so that text lines split the same way as the Excel
                // rows.
                for (int i = 0; i < fileLines.Count(); i++)
                {
                    if (fileLines[i].Contains("\t"))
                    {
                        fileLines[i] = fileLines[i].Replace("\t", ",");
                    }
                }
            }
            else
            {
                return new { error = string.Format("不受支持的文件类型：{0}，请上传Excel文件(.xls, .xlsx)或文本文件(.txt)。", ext), total = 0 };
            }

            if (fileLines.Count == 0)
            {
                return new { error = "此文件内容为空。", total = 0 };
            }

            // Counts the comma fields of the first line, and that count is returned in the error
            // property. For example, "Barcode,Price" gives 2.
            int titleCols = fileLines[0].Split(',').Length;
            string fileAbsPath;
            // PreviewUploadedFile receives the lines and page title, and its out parameter
            // supplies the returned fileAbsPath.
            return new { data = PreviewUploadedFile(fileLines, PageTitle,out fileAbsPath), fileAbsPath = fileAbsPath, error = titleCols };
        }
    }
}
