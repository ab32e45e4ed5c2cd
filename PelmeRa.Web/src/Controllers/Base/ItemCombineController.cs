/*
 * Serves the web endpoints for combine/split item sheets, where a parent item is linked to child
 * entries, by overriding hooks of SheetPageController for list filtering, loading, validation,
 * saving and row lookup. The filter hook turns a JSON query object into a SQL condition string.
 * Validation runs a chain of item checks and stops at the first failure. The save hook drops
 * zero-quantity entries, ties each entry to the parent and stamps dates. GetItemBySheetType fills
 * a GetTable-shaped table from a semicolon-separated item list, and cb_InitializeDataSource builds
 * a search query for item selection.
 */
using System.Web.Http;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Model;
using ZalvoRa.Core;
using System.Data;
using PelmeRa.Bll;
using System;
using System.Web.Script.Serialization;
using BelneFen;
using Newtonsoft.Json.Linq;
using Microsoft.AspNet.SignalR;
using PelmeRa.Model.BaseInfo;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip.Compression;
using System.Text.RegularExpressions;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// Binds the generic sheet controller to ItemCombine, supplying the protected overrides below.
    /// </summary>
    public class ItemCombineController : SheetPageController<ItemCombine>
    {
        protected override string GetFuncId()
        {
            return "0110";
        }
        protected override string OnSqlFilter(dynamic obj)
        {
            // The base clause limits rows to flags '0' and '1', and each key adds a further AND
            // condition, so a CombineSplitFlag key narrows that set rather than replacing it.
            string sqlFilter = " a.CombineSplitFlag in ('0','1') ";
            if (obj != null)
            {
                // The dynamic argument is cast to JObject, so a non-object value makes the cast
                // throw.
                foreach (var jToken in (JObject)obj)
                {
                    if (jToken.Key == "CombineSplitFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.CombineSplitFlag", BaseUtil.VarToStr(jToken.Value));
                    }
                    else if (jToken.Key == "Barcode")
                    {
                        // Barcode is the one key mapped to alias b instead of a.
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "b.Barcode", BaseUtil.VarToStr(jToken.Value));
                    }
                    else if (Regex.IsMatch(jToken.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + jToken.Key, BaseUtil.VarToStr(jToken.Value));
                    }
                }
            }
            return sqlFilter;
        }
        protected override void OnNewEntity(ItemCombine entity)
        {
        }
        protected override void OnLoadEntity(ItemCombine entity)
        {
            // When the operator's branch has Property "8", each entry's PurchasePrice is added
            // onto the parent's existing value, e.g. 0 plus entries 2.5 and 1.5 gives 4.0.
            if (BranchBiz.Proxy.Load(Sess.User.OperBranchId).Property == "8")
            {
                foreach (ItemCombineEntry entry in entity.Details)
                {
                    entity.PurchasePrice += entry.PurchasePrice;
                }
            }
        }
        protected override PowerItem GetLoadPower()
        {
            PowerItem lp = base.GetLoadPower();
            // Approval is switched off whatever the base permissions allow.
            lp.CanApprove = false;
            return lp;
        }
        protected override ObjResult OnValidate(ItemCombine entity)
        {
            // Status 0 marks failure, and every check below returns at its first hit with a
            // message naming the offending item.
            var result = new ObjResult { Status = 0, Msg = "" };
            if (ItemBiz.Proxy.IsFreshCutItem(entity.ParentItemId, "1"))
            {
                result.Msg = "父商品[" + entity.ParentItemId + "]是生鲜分割商品,请检查明细。";
                return result;
            }
            // The duplicate check applies only to new entities, so editing an existing sheet is
            // not blocked by its own record.
            if (ItemCombineBiz.Proxy.IsExistId(entity.Id) && entity.IsNewEntity)
            {
                result.Msg = "父商品在组合拆分商品中已存在,请检查。";
                return result;
            }
            if (BulkItemBiz.Proxy.IsBulkItem(entity.Id, 0))
            {
                result.Msg = "父商品[" + entity.Id + "]是散装商品或散装商品的成分,请检查。";
                return result;
            }
            if (entity.Details.Count <= 0)
            {
                result.Msg = "单据明细不能为空。";
                return result;
            }
            foreach (ItemCombineEntry item in entity.Details)
            {
                if (item.ItemId == entity.ParentItemId)
                {
                    result.Msg = "子商品不允许与父商品相同，请检查明细。";
                    return result;
                }
                if (BulkItemBiz.Proxy.IsBulkItem(item.ItemId, 0))
                {
                    result.Msg = "子商品[" + item.ItemId + "]是散装商品或散装商品的成分,请检查明细。";
                    return result;
                }
                if (ItemBiz.Proxy.IsFreshCutItem(item.ItemId, "1"))
                {
                    result.Msg = "子商品[" + item.ItemId + "]是生鲜分割商品,请检查明细。";
                    return result;
                }
                // For entries with ValuationFlag "0", a quantity whose text contains a dot, such
                // as 2.5, is rejected.
                if (item.ValuationFlag == "0")
                {
                    if (item.ItemQty.ToString().Contains("."))
                    {
                        result.Msg = "子商品[" + item.ItemId + "]非计重商品数量只能输入整数,请检查明细。";
                        return result;
                    }
                }
            }
            // Child ids are trimmed, single quotes are doubled and the ids are joined with ','
            // between them, so A and B'C become A','B''C for the existence query.
            string idList = string.Join("','", entity.Details.Select(t => t.ItemId.Trim().Replace("'", "''")));
            string existParentId = ItemCombineBiz.Proxy.IsExistsCombineItem(idList, entity.Id);
            if (!string.IsNullOrEmpty(existParentId))
            {
                result.Msg = "商品" + existParentId + "也存在于其他组合拆分关系中。";
            }
            result.Status = 1;
            return result;
        }
        protected override void OnSaveEntity(ItemCombine entity)
        {
            // Entries whose ItemQty compares equal to 0 through BaseUtil.Dequal are removed before
            // saving.
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.ItemQty, 0)).ToList();
            foreach (var det in entity.Details)
            {
                // Every remaining entry gets CombineId set to the parent item id, linking children
                // to their parent.
                det.CombineId = entity.ParentItemId;
            }
            if (entity.IsNewEntity)
            {
                // New sheets always get OperDate; existing ones keep it unless it is still
                // DateTime.MinValue, and also get ModifyDate.
                entity.OperDate = System.DateTime.Now;
            }
            else
            {
                if (entity.OperDate == DateTime.MinValue)
                {
                    entity.OperDate = System.DateTime.Now;
                }
                entity.ModifyDate = System.DateTime.Now;
            }
        }
        protected override Object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The Id string carries the item list that GetItemBySheetType parses, and SheetType is
            // passed along as the sheet kind.
            string id = queryParam.Id;
            string operKind = param.SheetType;
            DataTable dt = GetTable();
            dt = GetItemBySheetType(dt, operKind, id, param);
            return dt;
        }
        //获取转换表的商品
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            // Each ';'-separated part may take the form id#unitbarcode$qty, e.g. "1001#6900$3"
            // gives qty 3, id "1001" and unit barcode "6900".
            string[] id_list = str_item.Split(new char[] { ';' });
            for (int i = 0; i < id_list.Length; i++)
            {
                double itemQty = 0;
                // The test is > 0, so a '$' or '#' at the very first position is not treated as a
                // separator.
                if (id_list[i].LastIndexOf('$') > 0)
                {
                    itemQty = BaseUtil.VarToFloat(id_list[i].Substring(id_list[i].LastIndexOf('$') + 1));
                    id_list[i] = id_list[i].Substring(0, id_list[i].LastIndexOf('$'));
                }
                string id = id_list[i].LastIndexOf('#') > 0 ? id_list[i].Substring(0, id_list[i].LastIndexOf('#')) : id_list[i].Trim();
                string unitbarcode = id_list[i].LastIndexOf('#') > 0 ? id_list[i].Substring(id_list[i].LastIndexOf('#') + 1) : "";
                // An empty unit barcode is looked up too, and only a non-empty result replaces the
                // parsed id.
                string itemId = ItemBarcodeUnitBiz.Proxy.GetItemStrByBarCodeUnit(unitbarcode);
                if (!string.IsNullOrEmpty(itemId))
                {
                    id = itemId;
                }
                string combineSplitFlag = param.CombineSplitFlag;
                DataRow dr = dt.NewRow();
                // If the id is already a parent under this flag, an exception naming combine or
                // split aborts the whole call, and rows built earlier are not returned.
                if (!ItemCombineBiz.Proxy.IsExistParentId3(id, combineSplitFlag))
                {
                    var item = ItemBiz.Proxy.Load(id);
                    dr["ItemId"] = item.Id;
                    dr["Barcode"] = item.Barcode;
                    dr["Name"] = item.Name;
                    dr["UnitName"] = item.UnitName;
                    dr["Size"] = item.Size;
                    dr["RetailPrice"] = item.RetailPrice;
                    dr["VipPrice"] = item.VipPrice;
                    // Quantity stays 0 when no $ part was given, and Amount always starts at 0.
                    dr["ItemQty"] = itemQty;
                    dr["Amount"] = 0;
                }
                else
                {
                    string combStr = "组合";
                    if (combineSplitFlag == "1")
                    {
                        combStr = "拆分";
                    }
                    throw new System.Exception("商品" + id + "为" + combStr + "的父商品。");
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // The empty SelectItemParams XML is decoded only to get a default parameter object.
            string data = "<?xml version='1.0' encoding='utf-16'?> \r\n                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParams = new EntityParams
            {
                PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 },
                SqlFilter = data
            };
            var param = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            // The sheet type is fixed to "PA", and the operator and branch fields come from the
            // session user.
            param.SheetType = "PA";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            param.BranchId = Sess.User.OperBranchId;
            string queryInput = BaseUtil.VarToStr(obj.QueryParam.FieldValue);

            var items = ItemBiz.Proxy.GetItemIdBarcode(queryInput, false);
            // When the input matches exactly one item, the search uses that item's exact barcode;
            // otherwise Share.GetValueToSql builds the condition.
            if (items.Rows.Count == 1)
            {
                param.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(items.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                param.SQL = Share.GetValueToSql(queryInput, "cb");
            }
            // Results are limited to GradeItemFlag '0', and any item that appears as child or
            // parent in a combination with flag '2' is excluded.
            param.SQL += " and Item.GradeItemFlag = '0' and not exists (select 1  from ItemCombineEntry left join ItemCombine on (ItemCombineEntry.CombineId=ItemCombine.ParentItemId) where CombineSplitFlag='2' and (ItemCombineEntry.ItemId=Item.Id or ItemCombineEntry.CombineId=Item.Id )) ";
            return ItemBiz.Proxy.ListItemByProc(entityParams.PagerInfo, param);
        }
        /// <summary>
        /// The columns are added without types, and FlowId is not filled by GetItemBySheetType.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable rst = new DataTable();
            rst.Columns.Add("FlowId");
            rst.Columns.Add("ItemId");
            rst.Columns.Add("Barcode");
            rst.Columns.Add("Name");
            rst.Columns.Add("UnitName");
            rst.Columns.Add("Size");
            rst.Columns.Add("RetailPrice");
            rst.Columns.Add("VipPrice");
            rst.Columns.Add("ItemQty");
            rst.Columns.Add("Amount");
            return rst;
        }
    }
}
