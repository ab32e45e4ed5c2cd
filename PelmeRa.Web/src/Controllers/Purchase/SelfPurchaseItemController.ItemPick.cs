/*
 * Resolves item picks for purchase lines. GetPickData looks up a scanned barcode and, when it
 * settles on one item, writes that item's Id back onto the caller's QueryParam. OnGetDataByIds
 * loads each id in turn through OnGetDataById and returns either one merged table or a list of
 * entities. GetItemBarcodeInfo turns an item id into an "ItemId#Barcode" key for the listed sheet
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Model;
using BelneFen;
using PelmeRa.Web.Global;
using PelmeRa.Web.Controllers.Page;
using TellaVan.Model;
using PelmeRa.Model.Report;
using System.Data;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Pick;
using System.Web.Http;
using PelmeRa.Web.Models;
using PelmeRa.Model.BaseInfo;
namespace PelmeRa.Web.Controllers.Purchase
{
	public partial class SelfPurchaseItemController : TreePageController<DeliveryItemZC>
	{
         
        /// <summary>
        /// The barcode is read from QueryParam.FieldValue. The returned list is not the only
        /// output, because the chosen Id is written back onto the same obj.
        /// </summary>
        protected virtual object GetPickData(dynamic obj)
        {
            string barcode = obj.QueryParam.FieldValue;
            var result = new PagedList();

            DataTable dt_discount = ItemBiz.Proxy.GetItemIdBarcode(barcode, false, "", "");
            // Invalid rows are removed before counting, so only valid matches can decide the
            // result.
            RemoveUnValidItem(dt_discount);
            if (dt_discount.Rows.Count > 0)
            {
                result.TotalCount = 1;

                var flaggedRows = from c in dt_discount.AsEnumerable() where c["flag"].ToString() == "1" select c;

                // QueryParam.Id is set only when no remaining row has flag "1". If any row is
                // flagged, the Id is left unchanged.
                if (flaggedRows.ToList().Count == 0)
                {
                    obj.QueryParam.Id = dt_discount.Rows[0]["Id"] ;
                }
            }
            else
            {

                // When the barcode matches nothing, the same obj is passed to the general item
                // pick list instead.
                result = new ItemPickController().GetListData(obj);
                // DataList can be either a DataTable or an IList<Item>. In both cases a single
                // result fixes the Id.
                if (result.DataList.GetType().Name == "DataTable")
                {
                    var table = result.DataList as DataTable;
                    if (table.Rows.Count == 1)
                        obj.QueryParam.Id = table.Rows[0]["Id"];
                }
                else
                {
                    var pickedItems = result.DataList as IList<Item>;
                    if (pickedItems.Count == 1)
                        obj.QueryParam.Id = pickedItems[0].Id;
                }
            }
            return result;
        }

		public object OnGetDataByIds(dynamic obj)
		{
			string id = obj.Param.Ids;
			// An empty Ids value returns the table from GetTable without looking anything up.
			if (string.IsNullOrEmpty(id))
			{
				return GetTable();
			}
			string[] ids = id.Split(';');
			Type resultType = null;
			DataTable dt = new DataTable();
			List<Entity> entities = new List<Entity>();

			var entryList = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID);
			var editColList = this.SessionExt().Get<List<EditCols>>("EditColList");
			for (int i = 0; i < ids.Count(); i++)
			{
				string tempId = ids[i];
				obj.QueryParam.Id = tempId;
				// IsImport is true only when the session entry list has at least one entry.
				obj.Param.IsImport = entryList != null && entryList.Count > 0;

				var tempObj = OnGetDataById(obj.QueryParam, obj.Param);
				// The first result decides the shape for every id that follows. If it is a table,
				// that whole table becomes dt, while later tables add only their first row.
				if (i == 0)
				{
					resultType = tempObj.GetType();
					if (resultType.Name == "DataTable")
					{
						DataTable tempTable = (DataTable)tempObj;
						if (tempTable != null && tempTable.Rows.Count > 0)
						{
							DataRow row = tempTable.Rows[0];
						}
						dt = tempTable;
					}
					else
					{
						entities.Add((Entity)tempObj);
					}

				}
				else
				{
					if (resultType != null && resultType.Name == "DataTable")
					{
						DataTable tempTable = (DataTable)tempObj;
						if (tempTable != null && tempTable.Rows.Count > 0)
						{
							DataRow row = tempTable.Rows[0];
							dt.Rows.Add(row.ItemArray);
						}

					}
					else
					{
						entities.Add((Entity)tempObj);
					}
				}
			}

			if (resultType != null && resultType.Name == "DataTable")
			{
				DataTable targetDt = this.GetTable();
				//合并重复物料.
				foreach (DataRow row in dt.Rows)
				{
					// Values are copied by the target's column names, so each column of GetTable
					// must also exist in dt.
					DataRow newRow = targetDt.NewRow();
					foreach (DataColumn col in targetDt.Columns)
					{
						newRow[col.ColumnName] = row[col.ColumnName];
					}
					// Rows sharing ItemId and Barcode are merged, so ids "A;A" give one row rather
					// than two.
					DbUtil.MergeRows(targetDt, newRow, "ItemId,Barcode", "");
				}
				return targetDt;
			}
			else
			{
				return entities;
			}
		}


		/// <summary>
		/// 根据单据类型,供应商Code 查询返回该物料号对应的条码.
		/// </summary>
		private string GetItemBarcodeInfo(string id, string sheetType, string supplier)
		{

			string tempId = id;

			string[] purchaseSheetTypes = new string[] { "PO", "PI", "GI", "PY", "RO", "PZ", "IO", "SI",
                                                            "PA", "RI", "SO", "SR", "PF", "PE", "BJ", "XJ",
                                                            "ZC", "ZP", "PQ", "PJ", "VD", "SA", "DS", "DQ",
                                                            "IU", "KJ"};

			// Other sheet types, or an item with no barcode unit, return the id unchanged. A found
			// unit with ItemId "1001 " and Barcode "B1" gives "1001#B1".
			if (purchaseSheetTypes.Contains(sheetType))
			{
				ItemBarcodeUnit itemBarcode = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice(sheetType, id, "", supplier, "");

				if (itemBarcode != null)
				{
					tempId = itemBarcode.ItemId.Trim() + "#" + itemBarcode.Barcode.Trim();
				}
			}
			return tempId;
		}
	}

}
