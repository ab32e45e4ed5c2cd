/*
 * Builds and runs the SQL behind automatic purchasing. Three query methods each return one row per
 * item and barcode, carrying branch, supplier, category, brand, purchase price, stock, daily sales
 * and in-transit quantity; they differ only in how the items are selected. SaveAutoPurchase
 * executes SQL that the caller has already built, and IsPromotionFlagOnPurchase counts active
 * promotion purchase-price entries. When lowPricePriority is "1", the query methods take the
 * cheapest supplier instead of the item's own. Scalar strings pass through EscapeSql, but
 * itemIdStr is spliced in as a ready-made SQL list, so callers must quote its entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Purchase;

namespace PelmeRa.Dal.Purchase
{
	/// <summary>
	/// 自动进货
	/// </summary>
	public class AutoPurchaseDao : BaseDao
	{

		/// <summary>
		/// 自动补货保存
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		public bool SaveAutoPurchase(string sql)
		{
			// Any value from Context.Execute at or below zero, including a batch that changes no
			// rows, makes the method return false.
			if (this.Context.Execute(sql) <= 0)
				return false;
			return true;
		}

		private static string EscapeSql(string value)
		{
			// Doubles each single quote so the value can sit inside a quoted T-SQL literal; for
			// example, it's becomes it''s. A null value stays null, and string.Format renders it
			// as nothing, which yields ''.
			return value == null ? null : value.Replace("'", "''");
		}

		public IDataReader GetItemDataTable(string branchId, string itemIdStr, string lowPricePriority)
		{
			string item_SupplierId = string.Empty, item_PurchasePrice = string.Empty;
			// With "1", the supplier column becomes a correlated subquery. It numbers each item's
			// ItemSup rows by ascending PurchasePrice and takes row 1, the cheapest supplier. Any
			// other value, null included, keeps the item's own SupplierId.
			if (lowPricePriority == "1")
			{
				item_SupplierId = @" (select t.SupplierId from
								(select ItemSup.*,row_number() over (partition by ItemId order by PurchasePrice) rn 
								from ItemSup) t
								where rn=1 AND t.ItemId=i.Id) ";
				// Base-unit rows (BigFlag '0') take the cheapest ItemSup price through join p, so
				// an item with no ItemSup row gets a null price. Pack rows (BigFlag '1') call the
				// price function with the item's default supplier and fall back to the row's own
				// PurchasePrice when it returns null.
				item_PurchasePrice = "(case when i.BigFlag = '0' then p.PurchasePrice else isnull(dbo.Bi_Fn_Get_Item_PurchasePrice ('PO',i.SupplierId,b.Id,i.Id,i.Barcode),i.PurchasePrice) end) PurchasePrice";
			}
			else
			{
				item_SupplierId = " i.SupplierId ";
				// Both unit kinds call the price function with the joined supplier s, which here
				// is the item's own supplier, and fall back to the row's PurchasePrice.
				item_PurchasePrice = "isnull(dbo.Bi_Fn_Get_Item_PurchasePrice ('PO',s.Id,b.Id,i.Id,i.Barcode),i.PurchasePrice) PurchasePrice";
			}
			// Derived table i stacks base items (BigFlag '0') on pack barcodes from
			// ItemBarcodeUnit (BigFlag '1', with the pack's unit and factor). Both are keyed by
			// FlowId = rtrim(Id)+'#'+Barcode, so Id 'A1 ' with barcode 'B2' gives 'A1#B2'. {2}
			// goes unquoted after s.Id= because it is a column or subquery. Stock and yesterday's
			// BranchItemDMSAnalysis row (style 120 gives yyyy-mm-dd) are joined for the one
			// branch, and missing values read 0.
			string getItemSql =
			string.Format(@"select i.Id as ItemId,i.Barcode as Barcode,i.Name as ItemName,b.Id as BranchId,b.Name as BranchName,s.Id as SupplierId,ic.Id as ItemClsId,ic.Name as ItemClsName,ib.Name as ItemBrandName,
			                    i.RetailPrice,s.Name as SupplierName,{3},i.PurchaseUnit,u.Name as UnitName,i.PurchaseUnitFactor,
			                    i.PurchaseTaxRate as PurchaseTaxRate,isnull(sk.StockQty,0) as StockQty,IsNull(DMS,0) as DaySaleNum,IsNull(InTransitInQty,0) as InTransitInQty
			                    from (
									SELECT rtrim(Item.Id)+ '#'+Item.Barcode as FlowId,Item.Id as Id, Item.Barcode as Barcode, Item.Name as Name,  Item.Size as Size, item.UnitId,item.ItemClsId,item.ItemBrandId,
									Item.PurchasePrice,Item.RetailPrice,Item.PurchaseUnit,Item.PurchaseUnitFactor,Item.PurchaseTaxRate,Item.SupplierId,Item.ItemStatus,Item.BulkItemFlag,'0' as BigFlag
									from Item
									union all
									SELECT rtrim(ibu.ItemId)+ '#'+ibu.Barcode as FlowId,ibu.ItemId as Id, ibu.Barcode as Barcode, ibu.BarcodeName as Name,  Item.Size as Size,ibu.UnitId, item.ItemClsId,item.ItemBrandId,
									ibu.PurchasePrice,ibu.RetailPrice,ibu.UnitId PurchaseUnit,ibu.UnitFactor as PurchaseUnitFactor,Item.PurchaseTaxRate,Item.SupplierId,Item.ItemStatus,Item.BulkItemFlag,'1' as BigFlag
									FROM dbo.ItemBarcodeUnit ibu 
									left JOIN  item ON ibu.ItemId = item.id 
			                    )  i
			                    left join dbo.Branch b on b.Id='{0}'
			                    left join dbo.Supplier s on s.Id={2}
                                LEFT JOIN dbo.ItemSup p ON p.FlowId=(select t.FlowId from
			                    (select ItemSup.*,row_number() over (partition by ItemId order by PurchasePrice) rn 
			                    from ItemSup) t
			                    where rn=1 AND t.ItemId=i.Id)
			                    left join dbo.ItemCls ic on ic.Id=i.ItemClsId
                                left join dbo.ItemBrand ib on ib.Id = i.ItemBrandId
			                    left join dbo.Stock sk on sk.BranchId='{0}' and sk.ItemId=i.Id
			                    left join dbo.Unit u on u.Id=i.PurchaseUnit
			                    left join BranchItemDMSAnalysis bida on bida.BranchId='{0}' and bida.ItemId=i.Id and  LastStatisticsDate = CONVERT(VARCHAR(10),GETDATE()-1,120)
                                where i.ItemStatus<>'2' and  i.FlowId in ({1}) and i.BulkItemFlag='0' ", EscapeSql(branchId), itemIdStr, item_SupplierId, item_PurchasePrice);
			// The string is built first. An empty list then returns null instead of a reader, and
			// itemIdStr must not be null because its Length is read.
			if (itemIdStr.Length > 0)
			{
				return this.Context.GetRecordReader(getItemSql);
			}
			return null;
		}

		/// <summary>
		/// Runs the same query as GetItemDataTable but filters on i.Id, so {1} lists quoted item
		/// Ids. Every barcode of a listed item matches: an item with one pack barcode yields two
		/// rows, with BigFlag '0' and '1'.
		/// </summary>
		public IDataReader GetItemDataTableByIds(string branchId, string itemIdStr, string lowPricePriority)
		{
			string item_SupplierId = string.Empty, item_PurchasePrice = string.Empty;
			if (lowPricePriority == "1")
			{
				item_SupplierId = @" (select t.SupplierId from
								(select ItemSup.*,row_number() over (partition by ItemId order by PurchasePrice) rn 
								from ItemSup) t
								where rn=1 AND t.ItemId=i.Id) ";
				item_PurchasePrice = "(case when i.BigFlag = '0' then p.PurchasePrice else isnull(dbo.Bi_Fn_Get_Item_PurchasePrice ('PO',i.SupplierId,b.Id,i.Id,i.Barcode),i.PurchasePrice) end) PurchasePrice";
			}
			else
			{
				item_SupplierId = " i.SupplierId ";
				item_PurchasePrice = "isnull(dbo.Bi_Fn_Get_Item_PurchasePrice ('PO',s.Id,b.Id,i.Id,i.Barcode),i.PurchasePrice) PurchasePrice";
			}
			string getItemSql =
				string.Format(@"select i.Id as ItemId,i.Barcode as Barcode,i.Name as ItemName,b.Id as BranchId,b.Name as BranchName,s.Id as SupplierId,ic.Id as ItemClsId,ic.Name as ItemClsName,ib.Name as ItemBrandName,
			                    i.RetailPrice,s.Name as SupplierName,{3},i.PurchaseUnit,u.Name as UnitName,i.PurchaseUnitFactor,
			                    i.PurchaseTaxRate as PurchaseTaxRate,isnull(sk.StockQty,0) as StockQty,IsNull(DMS,0) as DaySaleNum,IsNull(InTransitInQty,0) as InTransitInQty
			                    from (
									SELECT rtrim(Item.Id)+ '#'+Item.Barcode as FlowId,Item.Id as Id, Item.Barcode as Barcode, Item.Name as Name,  Item.Size as Size, item.UnitId,item.ItemClsId,item.ItemBrandId,
									Item.PurchasePrice,Item.RetailPrice,Item.PurchaseUnit,Item.PurchaseUnitFactor,Item.PurchaseTaxRate,Item.SupplierId,Item.ItemStatus,Item.BulkItemFlag,'0' as BigFlag
									from Item
									union all
									SELECT rtrim(ibu.ItemId)+ '#'+ibu.Barcode as FlowId,ibu.ItemId as Id, ibu.Barcode as Barcode, ibu.BarcodeName as Name,  Item.Size as Size,ibu.UnitId, item.ItemClsId,item.ItemBrandId,
									ibu.PurchasePrice,ibu.RetailPrice,ibu.UnitId PurchaseUnit,ibu.UnitFactor as PurchaseUnitFactor,Item.PurchaseTaxRate,Item.SupplierId,Item.ItemStatus,Item.BulkItemFlag,'1' as BigFlag
									FROM dbo.ItemBarcodeUnit ibu 
									left JOIN  item ON ibu.ItemId = item.id 
			                    )  i
			                    left join dbo.Branch b on b.Id='{0}'
			                    left join dbo.Supplier s on s.Id={2}
                                LEFT JOIN dbo.ItemSup p ON p.FlowId=(select t.FlowId from
			                    (select ItemSup.*,row_number() over (partition by ItemId order by PurchasePrice) rn 
			                    from ItemSup) t
			                    where rn=1 AND t.ItemId=i.Id)
			                    left join dbo.ItemCls ic on ic.Id=i.ItemClsId
                                left join dbo.ItemBrand ib on ib.Id = i.ItemBrandId
			                    left join dbo.Stock sk on sk.BranchId='{0}' and sk.ItemId=i.Id
			                    left join dbo.Unit u on u.Id=i.PurchaseUnit
			                    left join BranchItemDMSAnalysis bida on bida.BranchId='{0}' and bida.ItemId=i.Id and  LastStatisticsDate = CONVERT(VARCHAR(10),GETDATE()-1,120)
                                where i.ItemStatus<>'2' and  i.Id in ({1}) and i.BulkItemFlag='0' ", EscapeSql(branchId), itemIdStr, item_SupplierId, item_PurchasePrice);
			if (itemIdStr.Length > 0)
			{
				return this.Context.GetRecordReader(getItemSql);
			}
			return null;
		}
		/// <summary>
		/// 根据商品和条码查询
		/// </summary>
		/// <param name="branchId"></param>
		/// <param name="dic"></param>
		/// <param name="lowPricePriority"></param>
		/// <returns></returns>
		public IDataReader GetItemDataTableByBarcode(string branchId, List<string> dic, string lowPricePriority)
		{
			// An empty list returns null before any SQL is built.
			if (dic.Count == 0)
			{
				return null;
			}
			// @TempItemList lives only inside one batch. The declare, the inserts and the select
			// are therefore concatenated and sent as a single command.
			string itemDetailStrs = @"declare @TempItemList table(
	                                [FlowId] [int] NULL,
	                                [Id] [varchar](30) NULL,
	                                [Id2] [varchar](30) NULL
)
                                    ;";
			int n = 0;
			string[] itemBarid;
			foreach (var d in dic)
			{
				// n counts every entry, so an entry that is skipped still uses up a number. The
				// quoted number converts into the int FlowId column.
				n++;
				// Each entry has the form "itemId,barcode". From "A1,B2,X" only A1 and B2 are
				// used, and an entry without a comma is skipped. Duplicate entries insert
				// duplicate pairs, and the final inner join then returns each match once per copy.
				itemBarid = d.Split(',');
				if (itemBarid.Length > 1)
				{
					itemDetailStrs += " insert into @TempItemList(FlowId,Id,Id2) values('" + n + "','" + EscapeSql(itemBarid[0]) + "','" + EscapeSql(itemBarid[1]) + "');";
				}
			}

			string item_SupplierId = string.Empty, item_PurchasePrice = string.Empty;
			if (lowPricePriority == "1")
			{
				// With "1", the supplier is the cheapest one for this exact item and barcode,
				// drawn from ItemSup (barcode taken from Item) combined with ItemBarcodeUnitSup.
				// The price comes from join p, which reads ItemSup in the base branch and
				// ItemBarcodeUnitSup in the pack branch.
				item_SupplierId = @" (select t.SupplierId from
								(select ItemSup.*,row_number() over (partition by ItemId order by PurchasePrice) rn 
								from
                                (
                                    select * from 
		                            (
                                        select a.ItemId,b.Barcode,a.SupplierId,a.PurchasePrice from ItemSup a
									    left join Item b on a.ItemId=b.Id
									    union all
									    select a.ItemId,a.Barcode,a.SupplierId,a.PurchasePrice from ItemBarcodeUnitSup a
                                    ) t where t.ItemId=i.Id and t.Barcode=i.Barcode
                                )
                                ItemSup) t
								where rn=1 ) ";
				item_PurchasePrice = "p.PurchasePrice";
			}
			else
			{
				// Otherwise the item's own supplier and the row's stored PurchasePrice are used,
				// with no price function.
				item_SupplierId = " i.SupplierId ";
				item_PurchasePrice = "i.PurchasePrice";
			}
			// The first branch lists base items (UnitBarcodeFlag '0'). The second lists
			// ItemBarcodeUnit rows inner-joined to Item (flag '1'), using the pack's unit and
			// factor. The outer join with @TempItemList keeps only the requested ItemId and
			// Barcode pairs, so a pair that matches no row returns nothing.
			string strSql = string.Format(@"select * from( select i.Id as ItemId,i.Barcode as Barcode,i.Name as ItemName,b.Id as BranchId,b.Name as BranchName,s.Id as SupplierId,ic.Id as ItemClsId,ic.Name as ItemClsName,ib.Name as ItemBrandName,
			                    i.RetailPrice,s.Name as SupplierName,{2},i.PurchaseUnit,u.Name as UnitName,i.PurchaseUnitFactor,
			                    i.PurchaseTaxRate as PurchaseTaxRate,isnull(sk.StockQty,0) as StockQty,IsNull(DMS,0) as DaySaleNum,IsNull(InTransitInQty,0) as InTransitInQty,'0' UnitBarcodeFlag
			                    from Item i
			                    left join dbo.Branch b on b.Id='{0}'
			                    left join dbo.Supplier s on s.Id={1}
                                LEFT JOIN dbo.ItemSup p ON p.FlowId=(select t.FlowId from
			                    (select ItemSup.*,row_number() over (partition by ItemId order by PurchasePrice) rn 
			                    from ItemSup) t
			                    where rn=1 AND t.ItemId=i.Id)
			                    left join dbo.ItemCls ic on ic.Id=i.ItemClsId
                                left join dbo.ItemBrand ib on ib.Id = i.ItemBrandId
			                    left join dbo.Stock sk on sk.BranchId='{0}' and sk.ItemId=i.Id
			                    left join dbo.Unit u on u.Id=i.PurchaseUnit
			                    left join BranchItemDMSAnalysis bida on bida.BranchId='{0}' and bida.ItemId=i.Id and  LastStatisticsDate = CONVERT(VARCHAR(10),GETDATE()-1,120)
                                where i.ItemStatus<>'2'  
                                union all
                                --大包装
                                select i.Id as ItemId,i.Barcode as Barcode,i.BarcodeName as ItemName,b.Id as BranchId,b.Name as BranchName,s.Id as SupplierId,ic.Id as ItemClsId,ic.Name as ItemClsName,ib.Name as ItemBrandName,
			                    i.RetailPrice,s.Name as SupplierName,{2},i.UnitId as PurchaseUnit,u.Name as UnitName,i.UnitFactor as PurchaseUnitFactor,
			                    i.PurchaseTaxRate as PurchaseTaxRate,isnull(sk.StockQty,0) as StockQty,IsNull(DMS,0) as DaySaleNum,IsNull(InTransitInQty,0) as InTransitInQty,'1' UnitBarcodeFlag
			                    from ( select a.ItemId Id,a.Barcode,a.BarcodeName,a.PurchasePrice,a.UnitId,a.UnitFactor,b.PurchaseTaxRate,b.SupplierId,b.ItemClsId,b.ItemBrandId,a.RetailPrice,b.ItemStatus from ItemBarcodeUnit a
								inner join Item b on a.ItemId=b.Id ) i
			                    left join Branch b on b.Id='{0}'
			                    left join dbo.Supplier s on s.Id= {1} 
                                LEFT JOIN ItemBarcodeUnitSup p ON p.FlowId=(select t.FlowId from
			                    (select ItemBarcodeUnitSup.*,row_number() over (partition by ItemId order by PurchasePrice) rn 
			                    from ItemBarcodeUnitSup) t
			                    where rn=1 AND t.ItemId=i.Id and t.Barcode=i.Barcode)
			                    left join dbo.ItemCls ic on ic.Id=i.ItemClsId
                                left join dbo.ItemBrand ib on ib.Id = i.ItemBrandId
			                    left join dbo.Stock sk on sk.BranchId='{0}' and sk.ItemId=i.Id
			                    left join dbo.Unit u on u.Id=i.UnitId
			                    left join BranchItemDMSAnalysis bida on bida.BranchId='{0}' and bida.ItemId=i.Id and  LastStatisticsDate = CONVERT(VARCHAR(10),GETDATE()-1,120)
                                where i.ItemStatus<>'2' ) t1 inner join @TempItemList t2 on  t1.ItemId=t2.Id and t1.Barcode=t2.Id2
                                ", EscapeSql(branchId), item_SupplierId, item_PurchasePrice);
			// If every entry lacked a comma, the table is empty and the reader has no rows.
			return this.Context.GetRecordReader(itemDetailStrs + strSql);
		}

		/// <summary>
		/// 自动进货门店向总部进货是否需要参见促销
		/// </summary>
		/// <param name="itemId"></param>
		/// <param name="barcode"></param>
		/// <param name="branchId"></param>
		/// <returns></returns>
		public virtual bool IsPromotionFlagOnPurchase(string itemId, string barcode, string branchId)
		{
			// Counts entries for this item and barcode whose sheet is granted to this branch or to
			// '*' and whose header has Effectflag '1'. The entry's purchase date range must also
			// contain today as a yyyy-mm-dd string. A sheet granted to both '*' and the branch
			// counts twice, which leaves the result unchanged.
			string strSql = @"SELECT count(1) from  PromotionPurchasePrice  pp " +
												" left join PromotionPurchasePriceEntry pe on pp.Id = pe.SheetId  " +
												"inner join( select* from  SheetBranchGrant where  BranchId= '*' or BranchId = " + SqlUtil.GetSQLValue(branchId) + ")sbg on sbg.SheetId = pe.SheetId" +
												"    where pe.ItemId =" + SqlUtil.GetSQLValue(itemId) + "and pe.Barcode = " + SqlUtil.GetSQLValue(barcode) + "  and right(convert(char(10),getdate(),120),10) between pe.PurchaseBeginDate and pe.PurchaseEndDate " +
												"   and pp.Effectflag = '1'";
			return BaseUtil.VarToInt(Context.GetScalar(strSql)) > 0;
		}
	}
}
