/*
 * Resolves a scanned or typed query to a single item for the spec picker, and reloads an item by
 * id for display as a popup. GetPickData first looks the query up as a barcode. On a hit it sets
 * QueryParam.Id and returns a count of one. Otherwise it runs the item picker's list query and
 * sets Id only when exactly one result comes back. GetDataById forces IsImport to false before
 * passing the call to OnGetDataById.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using System.Data;
using HtmlAgilityPack;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Web.Mvc;
using System.Net.Http.Headers;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 自动采购接口
    /// </summary>
    public partial class AutoPurchaseController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        //规格选择Picker扩展控制器
        protected object GetPickData(dynamic obj)
        {
            string queryParam = obj.QueryParam.FieldValue;

            PagedList pagedList = new PagedList();
            //根据条码判断该商品是否存在，如果存在直接返回，没有弹出
            DataTable dt = PelmeRa.Bll.ItemBiz.Proxy.GetItemIdBarcode(queryParam, false, "", "");
            if (dt.Rows.Count > 0)
            {
                pagedList.TotalCount = 1;
                // If no row has flag "1", the first row's Id is used; if any row is flagged, the
                // first row's Barcode is used instead. Only TotalCount is filled on this path.
                if (dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList().Count <= 0)
                {
                    obj.QueryParam.Id = dt.Rows[0]["Id"];
                }
                else
                {
                    obj.QueryParam.Id = dt.Rows[0]["Barcode"];
                }
            }
            else
            {
                pagedList = new ItemPickController().GetListData(obj);
                // DataList may be a DataTable or an IList of Item, so the type name picks the
                // cast; either shape yields an Id only for a single result.
                if (pagedList.DataList.GetType().Name == "DataTable")
                {
                    DataTable tempDataTable = (DataTable)pagedList.DataList;
                    if (tempDataTable.Rows.Count == 1)
                    {
                        obj.QueryParam.Id = tempDataTable.Rows[0]["Id"];
                    }
                }
                else
                {
                    var temIList = (IList<PelmeRa.Model.Item>)pagedList.DataList;
                    if (temIList.Count == 1)
                    {
                        obj.QueryParam.Id = temIList[0].Id;
                    }
                }
            }

            return pagedList;
        }

        [System.Web.Http.AcceptVerbs("Post")]
        public dynamic GetDataById(dynamic obj)
        {
            //为了达到弹出框效果
            if (null == obj.Param)
            {
                // Param is created when absent so that IsImport can always be set to false.
                obj.Param = JObject.Parse("{IsImport:false}");
            }
            else
            {
                obj.Param.IsImport = false;
            }
            return this.OnGetDataById(obj.QueryParam, obj.Param);
        }
    }
}
