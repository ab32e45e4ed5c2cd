/*
 * Serves a sheet page for ItemCombine records that carry CombineSplitFlag '2'. OnSqlFilter builds
 * the list filter from that flag plus one condition per column-shaped key. The OnValidate and
 * OnSaveEntity hooks vet the parent and child items and key the record by its parent item.
 * ParentItemSelected screens a candidate parent. OnGetDataById passes a semicolon-separated id
 * list to GetItemBySheetType, which fills one GetTable-shaped row per id. cb_InitializeDataSource
 * drives the item lookup and drops items already used in ItemCombineEntry.
 */
namespace PelmeRa.Web.Controllers.Base
{
    using ZalvoRa.Core;
    using PelmeRa.Model;
    using Newtonsoft.Json;
    using PelmeRa.Bll;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Web.Http;
    using Newtonsoft.Json.Linq;
    using System.Data;

    /// <summary>
    /// 组合商品控制器
    /// </summary>
    public class ItemCombineSXController : SheetPageController<ItemCombine>
    {
        protected override string GetFuncId()
        {
            return "0112";
        }

        /// <summary>
        /// Starts from the base permissions and switches off only export and approval; every other
        /// flag keeps its base value.
        /// </summary>
        protected override PowerItem GetLoadPower()
        {
            var power = base.GetLoadPower();
            power.CanExport = false;
            power.CanApprove = false;
            return power;
        }

        /// <summary>
        /// Returns a SQL fragment in which the flag condition is always present, so a null or empty
        /// filter still limits results to flag '2'. For example, {"Name":"milk"} adds a condition
        /// on a.Name built by SqlUtil.AndQDoubleLike with "milk".
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string sql = " CombineSplitFlag = '2' ";
            if (obj != null)
            {
                foreach (var filterEntry in (JObject)obj)
                {
                    // Keys are spliced into the SQL as column names, so a key that is not purely
                    // letters, digits or underscores is skipped rather than added.
                    if (!IsColumnName(filterEntry.Key))
                    {
                        continue;
                    }
                    SqlUtil.AndQDoubleLike(ref sql, "a." + filterEntry.Key, filterEntry.Value.VarToStr());
                }
            }
            return sql;
        }

        /// <summary>
        /// True only for a non-empty name made of letters, digits and underscores; "ItemId" passes,
        /// while "a.Id" and "Id;" fail. char.IsLetterOrDigit also accepts non-ASCII letters.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        /// <summary>
        /// Status stays 0 on every early return and becomes 1 only after both the parent and the
        /// child checks pass.
        /// </summary>
        protected override ObjResult OnValidate(ItemCombine entity)
        {
            var objResult = new ObjResult
            {
                Status = 0,
                Msg = ""
            };

            List<Item> itemList = new List<Item>();
            itemList.Add(new Item { Id = entity.ParentItemId, Name = entity.Name });
            // A non-empty string from RemoveItemList is treated as a rejection and is embedded in
            // the message shown to the user.
            string result = EntityBiz<ItemBiz, Item>.Proxy.RemoveItemList(itemList, "SC");
            if (result != "")
            {
                objResult.Msg = "父商品" + result + ",请重新选择商品！";
                return objResult;
            }

            itemList = entity.Details.Select(x => new Item { Id = x.ItemId, Name = x.Name }).ToList();
            // The child check runs only after the parent passes, and it checks all detail rows in
            // one call.
            result = EntityBiz<ItemBiz, Item>.Proxy.RemoveItemList(itemList, "SC");
            if (result != "")
            {
                objResult.Msg = "子商品" + result + ",请重新选择商品！";
                return objResult;
            }

            objResult.Status = 1;
            return objResult;
        }

        protected override void OnSaveEntity(ItemCombine entity)
        {
            // The parent item id doubles as the record id. The name is always reloaded from the
            // item, which replaces any name the client sent.
            entity.Id = entity.ParentItemId;
            var item = EntityBiz<ItemBiz, Item>.Proxy.Load(entity.ParentItemId);
            entity.Name = item.Name;
            entity.CombineSplitFlag = "2";
        }

        /// <summary>
        /// 父商品检查
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object ParentItemSelected(string itemId)
        {
            // The checks run in a fixed order and the first one that fails returns. An empty id
            // returns Success false with no Msg.
            if (String.IsNullOrEmpty(itemId))
            {
                return new { Success = false };
            }

            if (EntityBiz<ItemCombineBiz, ItemCombine>.Proxy.IsExistParentId(itemId))
            {
                return new { Success = false, Msg = "父商品已经存在于生鲜分割商品或组合拆分商品中。" };
            }

            if (EntityBiz<BulkItemBiz, BulkItem>.Proxy.IsBulkItem(itemId, 0)) //是否散装商品
            {
                return new { Success = false, Msg = "父商品不能选择散装商品。" };
            }

            if (EntityBiz<ItemBarcodeUnitBiz, PelmeRa.Model.BaseInfo.ItemBarcodeUnit>.Proxy.SelectIsExistItemBarcodeUnit(itemId) == true)
            {
                return new { Success = false, Msg = "父商品不能选择一品多包装商品。" };
            }

            var item = EntityBiz<ItemBiz, Item>.Proxy.Load(itemId);
            if (item.BatchMGTFlag == true)
            {
                return new { Success = false, Msg = "父商品不能为批次商品。" };
            }

            // On success the item's retail price is returned alongside the flag.
            return new { Success = true, Price = item.RetailPrice };
        }

        [HttpPost]
        public object GetEntityDetails(string id)
        {
            // Loads the whole combine record by id but returns only its Details, wrapped under
            // Data.
            var details = EntityBiz<ItemCombineBiz, ItemCombine>.Proxy.Load(id).Details;
            return new { Data = details };
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            // Each call starts from a fresh, empty table built by GetTable.
            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }

        /// <summary>
        /// 校验子商品并生成明细行
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheetType"></param>
        /// <param name="id"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            // msg is overwritten, not appended, so the returned Msg reflects only the last id that
            // failed. With ids "A;B" and both failing, only B's message comes back.
            string msg = "";
            var items = id.Split(';');
            for (int i = 0; i < items.Length; i++)
            {
                DataRow dr = dt.NewRow();
                string itemId = items[i];
                // Text from '#' onward is dropped, so "1001#3" is looked up as "1001".
                if (itemId.Contains("#"))
                {
                    itemId = itemId.Split('#')[0];
                }

                // An id that is already a parent still gets a blank row. This keeps the row count
                // equal to the id count, and no item fields are filled for it.
                if (EntityBiz<ItemCombineBiz, ItemCombine>.Proxy.IsExistParentId(itemId))
                {
                    msg = string.Format("商品{0}为组合拆分或生鲜分割的父商品。", itemId);
                    dt.Rows.Add(dr);
                    continue;
                }

                // The checks below form an else-if chain in which only the first failing rule sets
                // msg. The row is still filled and added afterwards, even when a rule fails.
                var item = EntityBiz<ItemBiz, Item>.Proxy.Load(itemId);
                if (string.IsNullOrEmpty(item.ParentId) == false)
                {
                    msg = "子商品[" + item.Id + "]不能为等级商品。";
                }
                else if (item.BatchMGTFlag)
                {
                    msg = "子商品[" + item.Id + "]不能为批次商品。";
                }
                else if (EntityBiz<ItemBiz, Item>.Proxy.GetItemStockByItemID(item.Id).Rows.Count > 0)
                {
                    msg = "子商品有负库存。";
                }
                else if (EntityBiz<ItemBiz, Item>.Proxy.ItemStockIsZero(item.Id) == false)
                {
                    msg = "子商品库存不为0，请盘点清零后再试。";
                }

                else if (EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.IsExistInStockTarget(item.Id) == true)
                {
                    msg = "不能选择库存指标中的商品。";
                }
                else if (EntityBiz<ItemCombineBiz, ItemCombine>.Proxy.IsExistCombineChildItem01(item.Id) == true)
                {
                    msg = "子商品不能选择组合拆分商品，请重新选择。";
                }
                else if (EntityBiz<ItemCombineBiz, ItemCombine>.Proxy.IsExistBOMEntry01(item.Id, "1") == true)
                {
                    msg = "子商品不能选择BOM配方成品，请重新选择。";
                }
                else if (EntityBiz<ItemCombineBiz, ItemCombine>.Proxy.IsExistItemShelfEntry01(item.Id) == true)
                {
                    msg = "子商品不能选择商品陈列中的商品，请重新选择。";
                }
                else if (EntityBiz<ItemBarcodeUnitBiz, PelmeRa.Model.BaseInfo.ItemBarcodeUnit>.Proxy.SelectIsExistItemBarcodeUnit(item.Id) == true)
                {
                    msg = "子商品不能选择一品多包装商品，请重新选择。";
                }
                else if (EntityBiz<BulkItemBiz, BulkItem>.Proxy.IsBulkItem(item.Id, 0)) //是否散装商品
                {
                    msg = "子商品[" + item.Id + "]是散装商品或散装商品的成分,请检查明细。";
                }
                else if (item.ItemStatus == "2")
                {
                    msg = "子商品[" + item.Id + "]不能为淘汰商品。";
                }
                else
                {
                    //检查是否有未审核且含有该商品的盘点记录
                    StringBuilder sb = new StringBuilder();
                    // Runs only when every earlier rule has passed. It lists each unapproved
                    // stocktaking sheet that contains the item.
                    var itemInNotApproveSheetData = EntityBiz<StocktakingBatchBiz, StocktakingBatch>.Proxy.ItemInNotApproveSheet(item.Id);
                    if (itemInNotApproveSheetData.Rows.Count > 0)
                    {
                        foreach (DataRow drItem in itemInNotApproveSheetData.Rows)
                        {
                            // The check is a substring search over the text built so far, so an Id
                            // already mentioned is not appended again.
                            if (!sb.ToString().Contains(drItem["Id"].ToString()))
                            {
                                sb.AppendFormat("{0}[{1}]未审核。<br/>", drItem["name"], drItem["Id"]);
                            }
                        }

                        // The closing sentence is added once, after all the sheet lines.
                        if (sb.ToString().Length > 0)
                        {
                            sb.Append("不能选择该商品。");
                        }
                    }

                    if (sb.ToString().Length > 0)
                    {
                        msg = sb.ToString();
                    }
                }

                // The quantity starts at 0 and the memo is empty. FlowId is left unset.
                dr["ItemId"] = item.Id;
                dr["Barcode"] = item.Barcode;
                dr["Name"] = item.Name;
                dr["UnitName"] = item.UnitName;
                dr["Size"] = item.Size;
                dr["RetailPrice"] = item.RetailPrice;
                dr["VipPrice"] = item.VipPrice;
                dr["ItemQty"] = 0;
                dr["Memo"] = "";

                dt.Rows.Add(dr);
            }

            // Status is not assigned here, so callers have to read Msg to tell whether any id
            // failed.
            return new ObjResult
            {
                Msg = msg,
                Data = dt
            };
        }

        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            //创建查询对象
            var paramsJson = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var query = new EntityParams
            {
                PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 },
                SqlFilter = paramsJson
            };

            var queryParams = StrUtil.DecodeParams(query.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            queryParams.SheetType = "PA";
            queryParams.OperId = Sess.User.ID;
            queryParams.OperBranchId = Sess.User.OperBranchId;
            queryParams.BranchId = Sess.User.OperBranchId;

            //查询的条码
            string queryParam = obj.QueryParam.FieldValue;
            var itemBarcodes = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(queryParam, false, "", ""); //根据输入条件查询

            // Exactly one matching row pins the search to that row's barcode. Single quotes are
            // doubled so the value stays inside the SQL literal. Zero or several rows fall back to
            // Share.GetValueToSql.
            if (itemBarcodes.Rows.Count == 1) //如果该条件查询得到商品只有一条，则按照条码查询
            {
                queryParams.SQL = String.Format(" and Item.Barcode = '{0}'", Convert.ToString(itemBarcodes.Rows[0]["Barcode"]).Replace("'", "''"));

            }
            else //否则输入的条码为多个条码或其他待查询的查询项，由查询状态决定
            {
                queryParams.SQL = Share.GetValueToSql(queryParam, "cb");
            }

            // This condition is appended in both branches. It keeps only items whose GradeItemFlag
            // is '0' and drops any item that appears as ItemId or CombineId in ItemCombineEntry.
            queryParams.SQL += " and Item.GradeItemFlag = '0' and not exists (select 1 from ItemCombineEntry where (ItemCombineEntry.ItemId=Item.Id or ItemCombineEntry.CombineId=Item.Id )) ";

            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(query.PagerInfo, queryParams);
        }
        /// <summary>
        /// The column names must match those written by GetItemBySheetType. Columns added by name
        /// alone are string-typed DataColumns.
        /// </summary>
        protected DataTable GetTable()
        {
            return new DataTable()
            {
                Columns = { "FlowId", "ItemId", "Barcode", "Name", "UnitName", "Size", "RetailPrice", "VipPrice", "ItemQty", "Memo" }
            };
        }
    }
}
