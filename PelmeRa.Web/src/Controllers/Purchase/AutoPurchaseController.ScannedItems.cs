/*
 * Builds the item grid for an automatic purchase page from scanned or imported item IDs. The IDs
 * come from one of two places: the session entry list, used for batch import or auto-add, where
 * each entry also carries a quantity and an amount, or a semicolon-separated id string. Either way
 * they are quoted into a comma list and passed to GetItemDataTable for the branch. Each returned
 * item row is copied into a GetTable-shaped table and given a purchase quantity, then kept
 * depending on the branch's management scope. The kept rows go through DbUtil.MergeRows keyed on
 * ItemId and Barcode before being returned.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PelmeRa.Web.Controllers.Purchase
{
	public partial class AutoPurchaseController : BasePageController
	{
		//获取扫描商品明细
		public object OnGetDataByIds(dynamic obj)
		{
			// ids prefers obj.ids and falls back to obj.Param.Ids when that is null or empty.
			string ids = obj.ids;

			if(string.IsNullOrEmpty(ids))
			{
				ids = obj.Param.Ids;
			}

			
			// Entries are read as "ItemId#Barcode,qty[,sum]"; e.g. "A01#690,5,12.50" gives item
			// A01, barcode 690, qty 5 and sum 12.50.
			var entryList = this.SessionExt().Get<System.Collections.Generic.List<string>>(ENTRY_LIST_SESS_ID);

			var _editColList = this.SessionExt().Get<System.Collections.Generic.List<EditCols>>("EditColList");

			DataTable dtItemPurchase = GetTabledtItemPurchase();
			//创建扫描表
			StringBuilder ItemIds = new StringBuilder();
			DataTable _itemTable = GetTable();
			DataTable dtItemBill = null;

			string branchId = obj.Param.BranchId;
			if (string.IsNullOrEmpty(branchId))
			{
				branchId = "";
			}

			bool IsBatchImportProduct = false;
			// The session list route is taken when it has entries or when obj.type is "1";
			// otherwise ids is used.
			bool IsAutoAddItem = obj.type != null && obj.type == "1";
			//判断是来自批量导入 或 输入ItemId扫码的
			if ( entryList.Count>0 || IsAutoAddItem ) {
				IsBatchImportProduct = true;

				for(int i = 0;i < entryList.Count;i++)
				{
					var itemIdArray = entryList[i].Split(',');
					if(itemIdArray.Length > 0 && itemIdArray[0] != "#" && itemIdArray[0] != "")
					{
						if(_itemTable.AsEnumerable().Where(x => x["ItemId"].ToString().Trim() == itemIdArray[0].Split('#')[0].Trim() && x["Barcode"].ToString().Trim() == itemIdArray[0].Split('#')[1].Trim()).Count() < 1)
						{
							string barcode = "";
							if(itemIdArray.Length > 1)
							{
								barcode = (itemIdArray[0]).Split('#')[1].Trim();

								// An empty barcode part is filled from the loaded item record's
								// Barcode.
								if(string.IsNullOrEmpty(barcode)) {

									barcode = EntityBiz<ItemBiz, Item>.Proxy.Load((itemIdArray[0]).Split('#')[0]).Barcode;
								}

								DataRow dr = dtItemPurchase.NewRow();
								dr["ItemId"] = itemIdArray[0].Split('#')[0];
								dr["Barcode"] = barcode;
								// qty and Sum stay raw strings here and are checked against a
								// numeric pattern later; without a third field Sum is an empty
								// string.
								dr["qty"] = itemIdArray[1].Trim();

								if(itemIdArray.Length > 2)
								{
									dr["Sum"] = itemIdArray[2].Trim();
								}
								else
								{
									dr["Sum"] = "";
								}

								dtItemPurchase.Rows.Add(dr);
							}
						}
					}
					
					//筛选出商品ID
					if(entryList.Count - 1 == i) {
						ItemIds.Append("'" + itemIdArray[0].Trim().Replace("'", "''") + "'");
					} else {
						ItemIds.Append("'" + itemIdArray[0].Trim().Replace("'", "''") + "',");
					}
				}

			
				// branchId is an empty string here when Param.BranchId was missing.
				dtItemBill = PelmeRa.Bll.EntityBiz<AutoPurchaseHelpBiz, AutoPurchaseHelp>.Proxy.GetItemDataTable(branchId, ItemIds.ToString(), "0");
			}
			else {
				IsBatchImportProduct = false;
				string[] itemIdArray = ids.Split(';');
				for(int i = 0;i < itemIdArray.Length;i++)
				{
						if(_itemTable.AsEnumerable().Where(x => x["ItemId"].ToString().Trim() == itemIdArray[i].Trim()).Count() < 1)
						{
							if(itemIdArray.Length - 1 == i)
							{
								// Each id is trimmed, its single quotes doubled and the result
								// wrapped in quotes, with a comma after all but the last; e.g. ids
								// "A01;B'2" give 'A01','B''2'.
								ItemIds.Append("'" + itemIdArray[i].Trim().Replace("'", "''") + "'");
							}
							else
							{
								ItemIds.Append("'" + itemIdArray[i].Trim().Replace("'", "''") + "',");
							}
						}
				}
				dtItemBill = PelmeRa.Bll.EntityBiz<AutoPurchaseHelpBiz, AutoPurchaseHelp>.Proxy.GetItemDataTable(branchId, ItemIds.ToString(), "0");
			}
			
			int n = 0;
			foreach(DataRow dr in dtItemBill.Rows)
			{
				DataRow newItemRow = _itemTable.NewRow();

				newItemRow["ItemId"] = dr["ItemId"];
				newItemRow["Barcode"] = dr["Barcode"];
				newItemRow["ItemName"] = dr["ItemName"];
				newItemRow["BranchId"] = dr["BranchId"];
				newItemRow["BranchName"] = dr["BranchName"];
				newItemRow["SupplierId"] = dr["SupplierId"];
				newItemRow["ItemClsId"] = dr["ItemClsId"];
				newItemRow["SupplierName"] = dr["SupplierName"];
				newItemRow["PurchasePrice"] = dr["PurchasePrice"];
				newItemRow["PurchaseUnit"] = dr["PurchaseUnit"];
				newItemRow["UnitName"] = dr["UnitName"];
				newItemRow["PurchaseUnitFactor"] = dr["PurchaseUnitFactor"];
				newItemRow["StockQty"] = BaseUtil.VarToFloat(dr["StockQty"]).ToString("f3");
				newItemRow["AdviseQty"] = "0.000";
				newItemRow["DaySaleNum"] = dr["DaySaleNum"];
				newItemRow["InTransitInQty"] = dr["InTransitInQty"];
				newItemRow["PurchaseTaxRate"] = dr["PurchaseTaxRate"];
				newItemRow["RetailPrice"] = BaseUtil.VarToFloat(dr["RetailPrice"]);
				newItemRow["ItemClsName"] = dr["ItemClsName"];
				newItemRow["ItemBrandName"] = dr["ItemBrandName"];

				if(IsBatchImportProduct) {
					Regex regex = new Regex(@"^(-?\d+)(\.\d+)?$");
					// Quantity and amount are taken by position n, so the n-th returned item row
					// is paired with the n-th import row; both must come in the same order and
					// count. The pattern allows an optional minus, digits and an optional
					// fraction: "12.5" and "-3" pass, while ".5" or "1e3" become empty.
					newItemRow["PurchaseQty"] = regex.IsMatch(dtItemPurchase.Rows[n]["qty"].ToString()) ? dtItemPurchase.Rows[n]["qty"] : "";
					newItemRow["PurchaseUnitSum"] = regex.IsMatch(dtItemPurchase.Rows[n]["Sum"].ToString()) ? dtItemPurchase.Rows[n]["Sum"] : "";
					n++;
				} else {
					newItemRow["PurchaseQty"] = "0.000";
				}

				// For a branch whose Property is "9", branchId becomes its ParentId, and that
				// value carries over to the later rows of this loop.
				if(PelmeRa.Bll.EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).Property == "9") //进销存模式，采用总仓库
				{
					branchId = PelmeRa.Bll.EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).ParentId; //根据分店找到总店
				}

				string manageScope = PelmeRa.Bll.EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).ManageScope;

				if(string.IsNullOrEmpty(manageScope))
				{
					_itemTable.Rows.Add(newItemRow);
				}
				else
				{
					// With a scope set, the row is added only when a scope row for this item has
					// an id equal to the branch's ManageScope.
					DataTable dtScope = PelmeRa.Bll.EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetScopeByItem(newItemRow["ItemId"].ToString());

					if(dtScope != null && dtScope.Rows.Count > 0)
					{
						foreach(DataRow drScope in dtScope.Rows)
						{
							if(drScope["itemid"].ToString().Trim() == newItemRow["ItemId"].ToString().Trim() && drScope["id"].ToString().Trim() == manageScope)
							{
								_itemTable.Rows.Add(newItemRow);
							}
						}
					}
				}
			}

			DataTable _dt = GetTable();

			foreach(DataRow dr in _itemTable.Rows)
			{
				DataRow row = _dt.NewRow();
				// Values are copied by column name, since _dt and _itemTable both come from
				// GetTable.
				foreach(DataColumn dc in _dt.Columns)
				{
					row[dc.ColumnName] = dr[dc.ColumnName];
				}

				// ItemId and Barcode are passed as the key columns and PurchaseQty as the merged
				// column.
				DbUtil.MergeRows(_dt, row, "ItemId,Barcode", "PurchaseQty");
			}

			return _dt;

		}

		/// <summary>
		/// Holds the parsed import entries in list order as four untyped columns; the "qty" lookups
		/// above reach Qty because DataTable column names match case-insensitively.
		/// </summary>
		private DataTable GetTabledtItemPurchase()
		{
			return new DataTable()
			{
				Columns =
				{
					"ItemId",
					"Barcode",
					"Qty",
					"Sum"
				}
			};
		}
	}
}
