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
			string ids = obj.ids;

			if(string.IsNullOrEmpty(ids))
			{
				ids = obj.Param.Ids;
			}

			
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

								if(string.IsNullOrEmpty(barcode)) {

									barcode = EntityBiz<ItemBiz, Item>.Proxy.Load((itemIdArray[0]).Split('#')[0]).Barcode;
								}

								DataRow dr = dtItemPurchase.NewRow();
								dr["ItemId"] = itemIdArray[0].Split('#')[0];
								dr["Barcode"] = barcode;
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
				DataRow dr1 = _itemTable.NewRow();

				dr1["ItemId"] = dr["ItemId"];
				dr1["Barcode"] = dr["Barcode"];
				dr1["ItemName"] = dr["ItemName"];
				dr1["BranchId"] = dr["BranchId"];
				dr1["BranchName"] = dr["BranchName"];
				dr1["SupplierId"] = dr["SupplierId"];
				dr1["ItemClsId"] = dr["ItemClsId"];
				dr1["SupplierName"] = dr["SupplierName"];
				dr1["PurchasePrice"] = dr["PurchasePrice"];
				dr1["PurchaseUnit"] = dr["PurchaseUnit"];
				dr1["UnitName"] = dr["UnitName"];
				dr1["PurchaseUnitFactor"] = dr["PurchaseUnitFactor"];
				dr1["StockQty"] = BaseUtil.VarToFloat(dr["StockQty"]).ToString("f3");
				dr1["AdviseQty"] = "0.000";
				dr1["DaySaleNum"] = dr["DaySaleNum"];
				dr1["InTransitInQty"] = dr["InTransitInQty"];
				dr1["PurchaseTaxRate"] = dr["PurchaseTaxRate"];
				dr1["RetailPrice"] = BaseUtil.VarToFloat(dr["RetailPrice"]);
				dr1["ItemClsName"] = dr["ItemClsName"];
				dr1["ItemBrandName"] = dr["ItemBrandName"];

				if(IsBatchImportProduct) {
					Regex regex = new Regex(@"^(-?\d+)(\.\d+)?$");
					dr1["PurchaseQty"] = regex.IsMatch(dtItemPurchase.Rows[n]["qty"].ToString()) ? dtItemPurchase.Rows[n]["qty"] : "";
					dr1["PurchaseUnitSum"] = regex.IsMatch(dtItemPurchase.Rows[n]["Sum"].ToString()) ? dtItemPurchase.Rows[n]["Sum"] : "";
					n++;
				} else {
					dr1["PurchaseQty"] = "0.000";
				}

				if(PelmeRa.Bll.EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).Property == "9") //进销存模式，采用总仓库
				{
					branchId = PelmeRa.Bll.EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).ParentId; //根据分店找到总店
				}

				string manageScope = PelmeRa.Bll.EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).ManageScope;

				if(string.IsNullOrEmpty(manageScope))
				{
					_itemTable.Rows.Add(dr1);
				}
				else
				{
					DataTable dtScope = PelmeRa.Bll.EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetScopeByItem(dr1["ItemId"].ToString());

					if(dtScope != null && dtScope.Rows.Count > 0)
					{
						foreach(DataRow drScope in dtScope.Rows)
						{
							if(drScope["itemid"].ToString().Trim() == dr1["ItemId"].ToString().Trim() && drScope["id"].ToString().Trim() == manageScope)
							{
								_itemTable.Rows.Add(dr1);
							}
						}
					}
				}
			}

			DataTable _dt = GetTable();

			foreach(DataRow dr in _itemTable.Rows)
			{
				DataRow row = _dt.NewRow();
				foreach(DataColumn dc in _dt.Columns)
				{
					row[dc.ColumnName] = dr[dc.ColumnName];
				}

				DbUtil.MergeRows(_dt, row, "ItemId,Barcode", "PurchaseQty");
			}

			return _dt;

		}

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
