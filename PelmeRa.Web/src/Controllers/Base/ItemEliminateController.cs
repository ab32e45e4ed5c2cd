/*
 * Runs the item-elimination sheet for a web controller. It builds list filters, fills defaults for
 * new sheets and numbers them on first save, and looks up items for the detail grid. Approval
 * first reruns OnValidate and throws its message on failure. It then removes every combine/split
 * record that touches a detail item before the business layer approves the sheet. CheckItemCombine
 * lets the caller ask beforehand whether that removal would happen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Data;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Models;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Web.Controllers.Page;
namespace PelmeRa.Web.Controllers.Base
{
    public class ItemEliminateController : SheetPageController<ItemEliminate>
    {
        public ItemEliminateController()
        {
        }
        protected override string GetFuncId()
        {
            return "0142";
        }

        /// <summary>
        /// 在这里对查询条件sqlfilter进行调整.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting from the always-true " 1=1 " lets each SqlUtil helper append its condition
            // with an AND.
            string sql = " 1=1 ";
            if (obj != null)
            {
                string rb = "";
                string re = "";
                // The two date keys are held back so a single date range is applied after the
                // loop; every other key becomes a LIKE condition on the "a." alias.
                foreach (KeyValuePair<string, JToken> filterEntry in (JObject)obj)
                {
                    if (filterEntry.Key == "OperDateFrom")
                    {
                        rb = filterEntry.Value.ToString();
                    }
                    else if (filterEntry.Key == "OperDateTo")
                    {
                        re = filterEntry.Value.ToString();
                    }
                    else if (IsColumnName(filterEntry.Key))
                    {
                        SqlUtil.AndQDoubleLike(ref sql, "a." + filterEntry.Key, BaseUtil.VarToStr(filterEntry.Value));
                    }
                }
                // A missing bound falls back to a fixed early start date or to ten years after
                // today, so giving only one date still produces a closed range.
                DateTime opreDateB = string.IsNullOrEmpty(rb) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(rb);
                DateTime operDateE = string.IsNullOrEmpty(re) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(re);
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", opreDateB.ToString("yyyy-MM-dd"), operDateE.ToString("yyyy-MM-dd"));
            }

            return sql;
        }

        /// <summary>
        /// Accepts a name only if it is non-empty and every character is a letter, digit or
        /// underscore, e.g. "ItemId" passes but "a.ItemId" or "Id;x" fail.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    return false;
                }
            }
            return true;
        }

        protected override object OnLoadListPage()
        {

            // Passes the user's configured default query-day bounds to the list page as B and E.
            string b = user.SheetQueryDaysBegin;
            string e = user.SheetQueryDaysEnd;

            return new { B = b, E = e };
        }


        protected override void OnNewEntity(ItemEliminate entity)
        {
            // A new sheet starts unapproved, stamped with the current time and the signed-in
            // operator.
            entity.ApproveFlag = false;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        protected override void OnSaveEntity(ItemEliminate entity)
        {
            // Only the first save draws a sheet number, so later saves keep the id; the number
            // uses the session's operator branch and the same "TT" code as Type.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("TT", Sess.User.OperBranchId);
                entity.Type = "TT";
            }
        }

        protected override Models.ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();

            ItemEliminate entity = LoadEntity(id);
            // OnValidate reports failure as Status 0, which is turned into an exception here, so
            // nothing is deleted or approved for an invalid sheet.
            result = OnValidate(entity);
            if (result.Status == 0)
            {
                throw new Exception(result.Msg);
            }

            // Combine records are removed before approval, which means a rejected Approve call can
            // still leave them deleted.
            foreach (var item in entity.Details)
            {
                //删除商品组合
                DeleteItemCombineInfo(item.ItemId);
            }

            ItemEliminateBiz.Proxy.Approve(id, true, Sess.User.ID);

            result.Status = 1;
            return result;
        }

        protected override ObjResult OnValidate(ItemEliminate entity)
        {
            // Returns at the first failing item with only that item's message. Status becomes 1
            // only after every detail passes all four checks.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            foreach (var item in entity.Details)
            {
                // Any row means the item already sits on another unapproved sheet; the first
                // column of the first row is quoted in the message.
                DataTable dt = ItemEliminateBiz.Proxy.CheckItem(item.ItemId, entity.Id);
                if (dt.Rows.Count > 0)
                {
                    result.Msg = string.Format("商品[{0}]在未审核[{1}]单据中已经存在，请重新选择商品。",
                                                                    item.ItemId, dt.Rows[0][0]);
                    return result;
                }

                if (BulkItemBiz.Proxy.IsBulkItem(item.ItemId, 2))
                {
                    result.Msg = string.Format("请先将此商品[{0}]从散装商品成分单中删除，再淘汰。", item.ItemId);
                    return result;
                }

                //库存判断
                if (!BaseUtil.Dequal(BaseUtil.VarToFloat(ItemBiz.Proxy.ItemIdStockQtys(item.ItemId)), 0.0f, 4))
                {
                    result.Msg = string.Format("请将该商品[{0}]库存处理完后，再进行淘汰。", item.ItemId);
                    return result;
                }

                //判断商品是否已被使用
                DataTable sheetTypeInfo = ItemBiz.Proxy.IdInSheetExist(item.ItemId);
                if (sheetTypeInfo.Rows.Count > 0)
                {
                    // Lists each sheet that uses the item, one name+Id per line, between a leading
                    // and a trailing line of text.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine(string.Format("商品[{0}]在", item.ItemId));
                    foreach (DataRow dr in sheetTypeInfo.Rows)
                    {
                        sb.AppendLine(dr["name"].ToString() + dr["Id"]);
                    }
                    sb.AppendLine("中存在，请将单据处理在进行淘汰。");
                    result.Msg = sb.ToString();
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 验证商品是否存在组合拆分关系
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult CheckItemCombine(ItemEliminate entity)
        {
            // Status 0 with a question text means at least one detail item has combine/split
            // relations. OnApprove deletes those relations for every detail item.
            List<string> itemIds = entity.Details.Select(t => t.ItemId).ToList();
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            foreach (var itemId in itemIds)
            {
                var dt = ItemBiz.Proxy.IsInItemCombineExist(itemId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    result.Msg = "有组合拆分关系，不能淘汰，是否删除组合拆分关系？";
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }


        /// <summary>
        /// 删除所有组合拆分记录 
        /// </summary>
        /// <param name="itemId"></param>
        private void DeleteItemCombineInfo(string itemId)
        {
            var combineList = ItemBiz.Proxy.IsInItemCombineExist(itemId);

            if (combineList != null && combineList.Rows.Count > 0)
            {
                // ToTable(true, "CombineId") keeps distinct ids only, so rows with CombineIds A,
                // A, B lead to deleting A and B once each.
                DataView dv = new DataView(combineList);
                DataTable dt = dv.ToTable(true, "CombineId");

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ItemCombineBiz.Proxy.Delete(Convert.ToString(dr["CombineId"]));
                    }
                }

            }

        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();

            return GetItemBySheetType(dt, sheetType, id, param);
        }



        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, object param)
        {
            // The id holds ';'-separated entries whose item id comes before any '#', e.g.
            // "1001#x;1002" adds rows for 1001 and 1002.
            var ids = id.Split(';');
            foreach (var result in ids)
            {
                string itemId = result.Split('#')[0];
                // Each item is loaded one at a time and appended in input order. Duplicate entries
                // produce duplicate rows.
                var entity = ItemBiz.Proxy.Load(itemId);
                DataRow dr = dt.NewRow();
                dr["ItemId"] = entity.Id;
                dr["Barcode"] = entity.Barcode;
                dr["ItemName"] = entity.Name;
                dr["Size"] = entity.Size;
                dt.Rows.Add(dr);
            }

            // Only Msg and Data are set; Data is the same table passed in, now with the added
            // rows.
            return new ObjResult() { Msg = string.Empty, Data = dt };
        }


        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string filter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams eParams = new EntityParams();
            // Asks for the first page with a page size of 1.
            eParams.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            eParams.SqlFilter = filter;

            // The empty SelectItemParams XML is decoded to get a default parameter object, which
            // is then filled from the session.
            SelectItemParams sParams = StrUtil.DecodeParams(eParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            sParams.SheetType = "PA";
            sParams.OperId = Sess.User.ID;
            sParams.OperBranchId = Sess.User.OperBranchId;

            string key = obj.QueryParam.FieldValue;
            var findinfo = ItemBiz.Proxy.GetItemIdBarcode(key, false);
            // An exact single match on the key narrows the search to that barcode, with quotes
            // doubled. Zero or several matches fall back to Share.GetValueToSql.
            if (findinfo.Rows.Count == 1)
            {
                sParams.SQL = string.Format(" and Item.Barcode = '{0}'", Convert.ToString(findinfo.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                sParams.SQL = Share.GetValueToSql(key, "cb");
            }

            return ItemBiz.Proxy.ListItemByProc(eParams.PagerInfo, sParams);
        }

        /// <summary>
        /// Its four columns match the ones GetItemBySheetType fills.
        /// </summary>
        protected DataTable GetTable()
        {
            return new DataTable()
            {
                Columns = { "ItemId", "Barcode", "ItemName", "Size" }
            };
        }
    }
}
