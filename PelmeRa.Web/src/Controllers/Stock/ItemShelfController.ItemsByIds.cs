/*
 * Loads data for a semicolon-separated list of ids and merges it into one result, running one
 * OnGetDataById query per id. When the session holds staged import entries, the entry at the same
 * position overrides the query parameters for that id. Its values are also written into the
 * returned row through SetImportValue and SetCellValue. The type of the first result decides the
 * return shape. DataTable results are gathered into one table, copied into the GetTable layout and
 * merged on ItemId and Barcode; anything else comes back as a list of Entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using VellaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Model;
using LanteTec.Model;
using ElleRio;
using PelmeRa.Web.Global;
using BelneFen;
using System.Data;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PelmeRa.Bll;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Stock
{
 public partial class ItemShelfController : PelmeRa.Web.Controllers.Page.TreePageController<PelmeRa.Model.ItemShelf>
 {
	
		 public object OnGetDataByIds(dynamic obj)
        {
            // An input of "a;b" gives two ids and two queries, while an empty Ids string still
            // yields one empty id and one iteration.
            var strList = ((string)obj.Param.Ids).Split(';');
            Type resultType = null;
            DataTable dt = new DataTable();
            List<Entity> entities = new List<Entity>();
            //暂时保存导入
            var oldVal = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID);
            // Column settings passed to SetImportValue together with each staged entry.
            var varCol = this.SessionExt().Get<List<EditCols>>("EditColList");
            object queryResult = null;
            for (var i = 0; i < strList.Count(); i++)
            {
                //--替换默认值
                queryResult = null;
                obj.QueryParam.Id = strList[i];
                // Staged entries are matched to ids by position, so when any exist the list must
                // hold at least as many entries as there are ids.
                obj.Param.IsImport = oldVal.Count > 0;
                //判断临时区是否有暂存数据
                if (oldVal.Count > 0)
                {
                    //想替换掉最新的查询条件
                    var importQueryString = oldVal[i].Split(',');
                    // For an entry "A1,3,4", Ids becomes "A1", sectionQty "3" and layerQty "4".
                    // Because obj.QueryParam is reused across iterations, a three-field entry
                    // leaves shelfQty as an earlier entry set it.
                    obj.QueryParam.Ids = importQueryString[0];
                    //替换部分参数
                    obj.QueryParam.sectionQty = importQueryString[1];
                    obj.QueryParam.layerQty = importQueryString[2];
                    if (importQueryString.Length > 3)
                    {
                        obj.QueryParam.shelfQty = importQueryString[3];
                    }
                    // An entry whose first field is "#" or empty runs no query, so queryResult
                    // stays null.
                    if (obj.QueryParam.Ids != "#" && obj.QueryParam.Ids != "")
                    {
                        queryResult = OnGetDataById(obj.QueryParam, obj.Param);
                    }
                }
                else
                {
                    queryResult = OnGetDataById(obj.QueryParam, obj.Param);
                }
                //合并数据
                if (i == 0)
                {
                    // The first result fixes the return shape; if it is null, resultType stays null and
                    // every later result goes into the list.
                    if (queryResult != null)
                    {
                        resultType = queryResult.GetType();
                        if (resultType.Name == "DataTable")
                        {
                            DataTable objdt = queryResult as DataTable;

                            if (objdt != null && objdt.Rows.Count > 0)
                            {
                                // Only the first row of each query result is used.
                                var dR = objdt.Rows[0];

                                if (oldVal.Count > 0)
                                {
                                    //替换比较值
                                    SetImportValue(dR, oldVal[i].Split(','), varCol);
                                    SetCellValue(dR);
                                }
                            }
                            // The first table becomes the accumulator that later rows are appended
                            // to.
                            dt = objdt;

                        }
                        else
                        {
                            entities.Add(queryResult as Entity);
                        }

                    }

                }
                else
                {
                    if (resultType != null && resultType.Name == "DataTable")
                    {
                        DataTable objdt = queryResult as DataTable;

                        if (objdt != null && objdt.Rows.Count > 0)
                        {
                            var dR = objdt.Rows[0];

                            if (oldVal.Count > 0)
                            {
                                SetImportValue(dR, oldVal[i].Split(','), varCol);
                                SetCellValue(dR);
                            }
                            // ItemArray copies values by column order, so later results must match
                            // the first table's column layout.
                            dt.Rows.Add(dR.ItemArray);
                        }
                    }
                    else
                    {
                        entities.Add(queryResult as Entity);
                    }
                }

            }
            if (resultType != null && resultType.Name == "DataTable")
            {
                DataTable rdt = GetTable();

                foreach (DataRow dr in dt.Rows)
                {
                    var newdr = rdt.NewRow();
                    foreach (DataColumn dc in rdt.Columns)
                    {
                        // Columns are matched by name, so every column of the GetTable layout must
                        // exist in the query result.
                        newdr[dc.ColumnName] = dr[dc.ColumnName];
                    }
                    // Rows go through DbUtil.MergeRows with ItemId and Barcode as key columns
                    // rather than being added directly.
                    DbUtil.MergeRows(rdt, newdr, "ItemId,Barcode", "");
                }
                return rdt;
            }
            else
            {
                // The list can hold nulls where a query was skipped or its result was not an
                // Entity.
                return entities;
            }
        }

 }
}
