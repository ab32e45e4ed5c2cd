/*
 * Web API controller that feeds a member-group settings grid with item, item-class and brand
 * details. LoadData chooses the lookup from param.Type ("0" items, "1" classes, "2" brands) and
 * wraps the resulting table under a rows key. GetEditData sends a pick request to the brand, class
 * or item pick controller according to pickName. For items it may write the matching Id onto the
 * shared dynamic obj.QueryParam, either before or after the item pick query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using System.Data;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Model.BaseInfo;
using System.Dynamic;
using System.Linq.Expressions;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// 会员商品明细列表读取
    /// </summary>
    public class VipGroupSettingItemInfoController : BasePageController
    {
        #region LoadData

        /// <summary>
        /// 表格输入加载数据
        /// </summary>
        [HttpPost]
        public object LoadData(DetailsParam param)
        {
            // Stays empty when Ids is null or empty or Type is not "0", "1" or "2", so the client
            // still receives a rows key.
            DataTable dt = new DataTable();
            if (param.Ids != null && param.Ids.Count > 0)
            {
                if (param.Type == "0")
                {
                    dt = GetItemDetails(param.Ids);
                }
                else if (param.Type == "1") {
                    dt = GetClsDetails(param.Ids);
                }
                else if (param.Type == "2") {
                    dt = GetBrandDetails(param.Ids);
                }
            }
            return new { rows = dt };
        }

        [HttpPost]
        public object GetEditData(dynamic obj)
        {

            PagedList data = new PagedList();
            // The typed search text, passed to the item id/barcode lookup.
            string param = obj.QueryParam.FieldValue;
            if (obj.Param.pickName.Value == "ItemBrandPick")
            {
                data = new ItemBrandPickController().GetListData(obj);
            }
            else if (obj.Param.pickName.Value == "ItemClsPick")
            {
                data = new ItemClsPickController().GetListData(obj);
            }
            else
            {
                DataTable dt = EntityBiz<ItemBiz, Model.Item>.Proxy.GetItemIdBarcode(param, false, "", "");
                if (dt.Rows.Count > 0)
                {
                    data.TotalCount = 1;
                    // The first row's Id is pinned onto the query only when no returned row has
                    // flag "1"; otherwise the item pick runs on the typed text alone.
                    if (dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList().Count <= 0) {
                        obj.QueryParam.Id = dt.Rows[0]["Id"];
                    }
                    data = new ItemPickController().GetListData(obj);
                }
                else
                {
                    // No direct match: after the pick query, a single result's Id is copied onto
                    // obj.QueryParam, so it reaches the caller through obj rather than this query.
                    data = new ItemPickController().GetListData(obj);
                    // DataList may be a DataTable or an IList of Item; the runtime type name
                    // decides which cast applies.
                    if (data.DataList.GetType().Name == "DataTable") {
                        DataTable dt1 = (DataTable)data.DataList;
                        if (dt1.Rows.Count == 1)
                        {
                            obj.QueryParam.Id = dt1.Rows[0]["Id"];
                        }
                    }
                    else{
                        IList<PelmeRa.Model.Item> items = (IList<PelmeRa.Model.Item>)data.DataList;
                        if (items.Count == 1) {
                            obj.QueryParam.Id = items[0].Id;
                        }
                    }
                }
            }
            return data;
        }


        #endregion
        #region 带出数据
        /// <summary>
        /// Builds a four-column table from the items found; an empty or null result gives the
        /// columns with no rows.
        /// </summary>
        public DataTable GetItemDetails(List<string> ids)
        {
            List<Item> dt = EntityBiz<ItemBiz, Model.Item>.Proxy.GetItemInIds(ids.ToArray());
            DataTable result = new DataTable();
            result.Columns.Add("Id");
            result.Columns.Add("Barcode");
            result.Columns.Add("Name");
            result.Columns.Add("RetailPrice");
            if (dt != null && dt.Count > 0)
            {
                foreach (Item item in dt) {
                    DataRow row = result.NewRow();
                    row["Id"] = item.Id;
                    row["Barcode"] = item.Barcode;
                    row["Name"] = item.Name;
                    row["RetailPrice"] = item.RetailPrice;
                    result.Rows.Add(row);
                }
            }
            return result;
        }

        public DataTable GetClsDetails(List<string> ids) {
            // Quotes each id and doubles embedded single quotes, e.g. ["a","b'c"] gives
            // 'a','b''c'; a null id becomes ''.
            string idsStr = string.Join(",", ids.Select(o => "'" + (o == null ? o : o.Replace("'", "''")) + "'"));
            return EntityBiz<Bll.BaseInfo.ItemClsBiz, Model.BaseInfo.ItemCls>.Proxy.GetItemClsByIds(idsStr);
        }

        public DataTable GetBrandDetails(List<string> ids)
        {
            // Same quoting as GetClsDetails, applied to brand ids.
            string idsStr = string.Join(",", ids.Select(o => "'" + (o == null ? o : o.Replace("'", "''")) + "'"));
            return EntityBiz<ItemBrandBiz, Model.ItemBrand>.Proxy.GetItemBrandByIds(idsStr);
        }
        #endregion
    }
}
