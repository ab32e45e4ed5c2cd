/*
 * Builds promotion-sheet detail data for several ids by calling OnGetDataById once per id and
 * merging the results. When the session holds an import entry list, each call is keyed by the
 * first comma field of the matching entry instead, and the entry's other fields are written into
 * the returned row. The first result decides the return shape: a DataTable that later first rows
 * are appended to, or a list of objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Promotion
{
    /// <summary>
    /// 促销单处理控制器
    /// </summary>
    public partial class PromotionSheetController : PelmeRa.Web.Controllers.Page.SheetPageController<PromotionM>
    {
        /// <summary>
        /// 根据多个编号获取单据明细数据
        /// </summary>
        /// <param name="obj">查询参数</param>
        /// <returns></returns>
        public override object OnGetDataByIds(dynamic obj)
        {
            // Ids are separated by ';', so "A;B" gives two passes; an empty string still gives one
            // pass with an empty id.
            string[] strArray = ((string)obj.Param.Ids).Split(';');
            Type tableType = null;
            DataTable objTable = new System.Data.DataTable();
            List<object> objList = new List<object>();
            // The session entry list is read by the same index i as strArray, so when it is
            // non-empty it needs at least as many entries as there are ids or dgList[i] throws.
            var dgList = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID) ?? new List<string>();

            var colsList = this.SessionExt().Get<List<PelmeRa.Web.Models.EditCols>>("EditColList");

            for (int i = 0; i < strArray.Count(); i++)
            {
                obj.QueryParam.Id = strArray[i];
                // IsImport is true for every pass whenever the entry list is non-empty.
                obj.Param.IsImport = dgList.Count > 0;

                object newObj = null;
                //调用临时表对象
                if (dgList.Count > 0)
                {
                    obj.QueryParam.Ids = dgList[i].Split(',')[0];

                    // An entry whose key is "#" or empty leaves newObj null, so no data is fetched
                    // for that id.
                    if (obj.QueryParam.Ids != "#" && obj.QueryParam.Ids != "")
                    {
                        newObj = OnGetDataById(obj.QueryParam, obj.Param);
                    }
                }
                else
                {
                    newObj = OnGetDataById(obj.QueryParam, obj.Param);
                }

                // Only the first pass fixes tableType; if the first result is null, tableType
                // stays null and every later result, including nulls, goes to objList.
                if (i == 0)
                {
                    if (newObj != null)
                    {
                        tableType = newObj.GetType();
                        if (tableType.Name == "DataTable")
                        {
                            DataTable table = (DataTable)newObj;
                            // Only row 0 receives the import values, and only when importing.
                            if (table != null && table.Rows.Count > 0)
                            {
                                DataRow row = table.Rows[0];
                                if (dgList.Count > 0)
                                {
                                    SetImportValue(row, dgList[i].Split(','), colsList, "", "");
                                    SetCellValue(row);
                                }
                            }
                            // The whole first table is kept, so any extra rows it has stay in the
                            // result.
                            objTable = table;
                        }
                        else
                        {
                            objList.Add(newObj);
                        }
                    }
                }
                else
                {
                    // Later results are cast to DataTable on the assumption that they match the
                    // first result's type.
                    if (tableType != null && tableType.Name == "DataTable")
                    {
                        DataTable table = (DataTable)newObj;
                        if (table != null && table.Rows.Count > 0)
                        {
                            DataRow row = table.Rows[0];
                            if (dgList.Count > 0)
                            {
                                SetImportValue(row, dgList[i].Split(','), colsList, "", "");
                                SetCellValue(row);
                            }
                            // Only the first row of each later table is copied, by value through
                            // ItemArray, so its columns must line up with those of the first
                            // table.
                            objTable.Rows.Add(row.ItemArray);
                        }
                    }
                    else
                    {
                        objList.Add(newObj);
                    }
                }
            }

            // With no non-null first result, an empty or null-filled list is returned.
            if (tableType != null && tableType.Name == "DataTable")
            {
                return objTable;
            }
            else
            {
                return objList;
            }
        }

        /// <summary>
        /// Returns a new empty table with 27 detail columns; each is added by name alone, which
        /// gives it the string type.
        /// </summary>
        protected DataTable GetTable()
        {
            return new System.Data.DataTable()
            {
                Columns =
                {
                    "FlowId",
                    "ItemId",
                    "Id",
                    "Barcode",
                    "Name",
                    "UnitId",
                    "UnitName",
                    "ReferPurchasePrice",
                    "ReferPrefit",
                    "RetailPrice",
                    "PromotionPrice",
                    "Integral",
                    "ThresholdQty",
                    "PurchasePrice",
                    "ApportionPrice",
                    "limitQty",
                    "JointBusinessPoint",
                    "Discount",
                    "OverAlllimitQty",
                    "SalesPrice",
                    "PromotionPurchasePrice",
                    "VipStageQty",
                    "PoolRate",
                    "VipDayLimitQty",
                    "VipMonthLimitQty",
                    "ValuationFlag",
                    "GroupNum"
                }
            };
        }
    }
}
