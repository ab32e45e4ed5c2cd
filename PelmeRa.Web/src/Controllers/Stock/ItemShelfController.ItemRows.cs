/*
 * Builds the item rows used when editing shelf contents. GetTable defines a string-typed column
 * set, and GetItemBySheetType fills it by loading the items named in a semicolon-separated id
 * list. For each item it runs a branch- and operator-scoped item query and appends a row only when
 * that query finds something. GetEditData answers a pick request. When exactly one record is
 * picked, it forces IsImport to false and loads that record by id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.ComponentModel.DataAnnotations;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;

namespace PelmeRa.Web.Controllers.Stock
{
    public partial class ItemShelfController : TreePageController<ItemShelf>
    {
        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, int sectionQty, int layerQty, double shelfQty, string strItem, dynamic param)
        {
            // For "A;B" the filter becomes a.Id in ('A','B'), and single quotes inside ids are
            // doubled. Ids the list call does not return get no row.
            var itemArr = strItem.Split(';');
            var entityFilter = new EntityParams();
            entityFilter.SqlFilter = "a.Id in ('" + string.Join("','", itemArr.Select(x => x.Replace("'", "''"))) + "')";
            var proItem = ItemBiz.Proxy.ListByParams(entityFilter);
            for (var j = 0; j < proItem.Count; j++)
            {
                var row = dt.NewRow();
                var itemId = proItem[j].Id;
                var branchId = (string)param.BranchId;

                var filter = "<?xml version='1.0' encoding='utf-16'?> \r\n"
                + "                                                                        <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n"
                + "                                                                        xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
                var p = new EntityParams();
                p.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 50, };
                p.SqlFilter = filter;

                // Decoding the empty SelectItemParams document yields a parameter object whose
                // fields are then filled in below.
                var selParam = StrUtil.DecodeParams(p.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
                selParam.SheetType = "IS";
                selParam.OperId = Sess.User.ID;
                selParam.OperBranchId = Sess.User.OperBranchId;
                selParam.BranchId = BaseUtil.DecodeKeyAsStr(branchId);

                var baseItemInfo = ItemBiz.Proxy.GetItemIdBarcode(itemId, false, "", "");
                // Exactly one barcode row narrows the query to that barcode. Any other count falls
                // back to the item id.
                if (baseItemInfo.Rows.Count == 1)
                {
                    selParam.SQL = string.Format(" and Item.Barcode = '{0}'", baseItemInfo.Rows[0]["Barcode"].ToString().Replace("'", "''"));
                }
                else
                {
                    selParam.SQL = Share.GetValueToSql(itemId, "");
                }

                var itemInfoTable = new DataTable();

                // Only whether rows come back matters. The first page of 50 is enough to decide
                // that.
                itemInfoTable = ItemBiz.Proxy.ListItemByProc(p.PagerInfo, selParam);
                if (itemInfoTable != null && itemInfoTable.Rows.Count > 0)
                {
                    row["ItemId"] = proItem[j].Id;
                    row["Barcode"] = proItem[j].Barcode;
                    row["ItemName"] = proItem[j].Name;
                    row["UnitId"] = proItem[j].UnitId;
                    // This loads the unit once per added item to resolve its display name.
                    row["UnitName"] = UnitBiz.Proxy.Load(proItem[j].UnitId.ToString()).Name;
                    row["Size"] = proItem[j].Size;

                    // A null IsImport takes the else branch. On import, every row gets the same
                    // section, layer and shelf quantities passed in.
                    if (param.IsImport != null && param.IsImport.Value)
                    {
                        row["SectionQty"] = sectionQty;
                        row["LayerQty"] = layerQty;
                        row["ShelfQty"] = shelfQty;
                    }
                    else
                    {
                        // Outside import, the counts start at "0" and ShelfQty stays DBNull.
                        row["SectionQty"] = "0";
                        row["LayerQty"] = "0";
                    }
                    row["Memo"] = "";

                    dt.Rows.Add(row);
                }
            }

            return dt;
        }

        protected DataTable GetTable()
        {
            // Columns added by name default to string, so numeric values are stored as text.
            var dt = new DataTable()
            {
                Columns = {
                            "ItemId",
                            "Barcode",
                            "ItemName",
                            "UnitId",
                            "UnitName",
                            "Size",
                            "SectionQty",
                            "LayerQty",
                            "ShelfQty",
                            "Memo"
                        }
            };
            return dt;
        }

        [AcceptVerbs("Post")]
        public dynamic GetEditData(dynamic obj)
        {
            PagedList pickedList = GetPickData(obj);
            // Any count other than one returns the picked list unchanged.
            if (pickedList.TotalCount == 1)
            {
                var dataList = new List<Entity>();
                // Without a Param, one is created so that IsImport can be set to false. This makes
                // the loaded rows start with zero counts.
                if (obj.Param == null)
                {
                    var param = Newtonsoft.Json.Linq.JObject.Parse("{IsImport:false}");
                    obj.Param = param;
                }
                else
                {
                    obj.Param.IsImport = false;
                }
                var tempData = OnGetDataById(obj.QueryParam, obj.Param);
                // A DataTable result is returned directly. Any other result is cast to Entity and
                // wrapped in a one-element list.
                if (tempData.GetType().Name == "DataTable")
                {
                    return tempData;
                }
                dataList.Add((Entity)tempData);
                return dataList;
            }
            return pickedList.DataList;
        }
    }
}
