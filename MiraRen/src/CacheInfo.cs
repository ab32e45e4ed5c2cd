/*
 * Keeps an in-memory cache of sellable items for a branch and keeps it sorted and up to date.
 * LoadCacheItemList reads items from the base database on a new thread and then replaces ItemList
 * and ParentItemList. RefreshItemList applies per-item add or delete changes to the already loaded
 * ItemList, and ItemListStor re-sorts it. UpdateItemStorSaleQty recomputes each item's
 * ItemStorSaleQty from retail sales once its 1, 7, 30 or 90 day window has passed, which feeds the
 * sale-quantity sort.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Quanerel.Core;
using JalnoVo;
using System.Threading;

namespace MiraRen
{
    /// <summary>
    /// Both lists are static, so every caller in the process shares one cache; each sort or load
    /// assigns a new list object rather than changing the old one in place.
    /// </summary>
    public class CacheInfo : SQLiteHelper
    {
        /// <summary>
        /// 缓存商品列表
        /// </summary>
        public static List<Item> ItemList = new List<Item>();

        /// <summary>
        /// OP父商品集合
        /// </summary>
        public static List<Item> ParentItemList = new List<Item>();

        /// <summary>
        /// 缓存商品列表
        /// </summary>
        public static void LoadCacheItemList(string branchId, int stor, string Managescope)
        {
            // Left joins keep items with no branch, class or brand row: branchprice becomes 0,
            // while retailprice and vipprice fall back to the item's own values. The two inner
            // joins drop any item whose DeliveryUnit or unitid has no matching unit row, and
            // ItemStatus '2' rows are excluded.
            string cmdText = 
                        @" SELECT item.id
                                                     ,item.barcode
                                                     ,item.name
                                                     ,ifnull(ItemBranch.retailprice,0) as branchprice
                                                     ,ifnull( ItemBranch.retailprice,item.retailprice ) retailprice
                                                     ,ifnull( itembranch.vipprice,item.vipprice) vipprice
                                                     ,item.mnemoniccode
                                                     ,item.itemclsid
                                                     ,unit.Name unitName
                                                     ,item.RetailSetPriceFlag
                                                     ,item.ParentId
                                                     ,item.IsNewItem
                                                     ,item.ServesItemFlag
                                                     ,item.ItemBrandId
                                                     ,item.StockFlag
                                                     ,item.ItemStatus
                                                     ,item.DeliveryUnitFactor
                                                     ,item.DeliveryUnit
                                                     ,D.name DeliveryUnitName
                                                     ,item.DisplayObsoleteFlag
                                                     ,item.ClearoutFlag
                                                     ,item.Size,item.Memo
                                                     ,item.ValuationFlag,item.ShelfLife,item.SubName
                                                     ,ItemCls.Name as ItemClsName
                                                     ,ItemBrand.Name as ItemBrandName
                                                     ,Item.BulkItemFlag
                                                     ,ifnull(Item.ItemTare,'0.00') as ItemTare
                                                     ,ifnull(Item.BatchMGTFlag,'0') as BatchMGTFlag
                                                     ,item.ItemStorSaleQty
                                                FROM ITEM
                                           LEFT JOIN ItemBranch ON ITEM.ID = ItemBranch.ITEMID  and ItemBranch.BranchId=@BranchId
                                           LEFT JOIN ItemCls ON ITEM.itemclsid =ItemCls.ID
                                           LEFT JOIN ItemBrand ON ITEM.ItemBrandId=ItemBrand.ID
                                           inner join unit D on item.DeliveryUnit = D.id   
                                           INNER JOIN UNIT ON ITEM.unitid = unit.id  
                                           WHERE Item.ItemStatus != '2' ";
            List<SQLiteParameter> parameterList = new List<SQLiteParameter>();
            parameterList.Add(new SQLiteParameter("@BranchId", branchId));
            // The scope filter and its parameter are added only for a non-empty Managescope;
            // otherwise every non-status-2 item of the branch is loaded.
            if (!string.IsNullOrEmpty(Managescope))//是否是小后台修改的数据
            {
                // In SQLite, "case x when null" never matches, because null = null is not true. A
                // null ParentId is therefore tested with "is null" so it falls back to Item.Id.
                cmdText += @" and  (case when ITEM.ParentId is null then Item.Id when ITEM.ParentId = '' then Item.Id  else ITEM.ParentId end) in ( SELECT ItemId FROM BranchManageScopeEntry where ScopeId =@ScopeId  ) ";
                parameterList.Add(new SQLiteParameter("@ScopeId", Managescope));
            }
            // The query, mapping and sort run on a separate thread, so LoadCacheItemList returns
            // before ItemList is filled, and code that reads ItemList straight after the call
            // still sees the previous contents.
            ThreadStart starter1 = delegate
            {
                using (IDataReader reader = ExecuteReader_Base(cmdText, parameterList.ToArray()))
                {
                    List<Item> list = new List<Item>();
                    while (reader.Read())
                    {
                        Item item = new Item();
                        // Id and BarCode are trimmed so that RefreshItemList, which trims incoming
                        // ids, can match them with a plain equality test.
                        item.Id = reader["id"].ToString().Trim();
                        item.BarCode = reader["barcode"].ToString().Trim();
                        item.ItemName = reader["name"].ToString();
                        item.BranchPrice = BaseUtil.VarToFloat(reader["branchprice"].ToString());
                        item.RetailPrice = BaseUtil.VarToFloat(reader["retailprice"].ToString());
                        item.ViplPrice = BaseUtil.VarToFloat(reader["vipprice"].ToString());
                        item.MnemonicCode = reader["mnemoniccode"].ToString();
                        item.ItemClsId = reader["itemclsid"].ToString();
                        item.UnitName = reader["unitName"].ToString();
                        item.RetailSetPriceFlag = reader["RetailSetPriceFlag"].ToString();
                        item.ParentId = reader["ParentId"].ToString();
                        item.ServesItemFlag = BaseUtil.VarToStr(reader["ServesItemFlag"]);
                        item.ItemBrandId = BaseUtil.VarToStr(reader["ItemBrandId"]);
                        item.StockFlag = BaseUtil.VarToStr(reader["StockFlag"]);
                        item.ItemStatus = BaseUtil.VarToStr(reader["ItemStatus"]);
                        item.DeliverySize = BaseUtil.VarToStr(reader["DeliveryUnitFactor"]);
                        item.DeliveryUnit = BaseUtil.VarToStr(reader["DeliveryUnit"]);
                        item.DeliveryUnitName = BaseUtil.VarToStr(reader["DeliveryUnitName"]);
                        item.DisplayObsoleteFlag = BaseUtil.VarToStr(reader["DisplayObsoleteFlag"]);
                        item.ClearoutFlag = BaseUtil.VarToStr(reader["ClearoutFlag"]);
                        item.ItemSize = BaseUtil.VarToStr(reader["Size"]);
                        item.Memo = BaseUtil.VarToStr(reader["Memo"], string.Empty);
                        item.ValuationFlag = BaseUtil.VarToStr(reader["ValuationFlag"]);
                        item.ShelfLife = BaseUtil.VarToStr(reader["ShelfLife"]);
                        item.SubName = BaseUtil.VarToStr(reader["SubName"]);
                        item.ItemClsName = BaseUtil.VarToStr(reader["ItemClsName"]);
                        item.ItemBrandName = BaseUtil.VarToStr(reader["ItemBrandName"]);
                        item.BulkItemFlag = BaseUtil.VarToStr(reader["BulkItemFlag"]);
                        // A null tare or sale quantity is read as the string "0.00" before
                        // conversion, so these fields come out as 0 rather than failing.
                        item.ItemTare = BaseUtil.VarToFloat(BaseUtil.VarToStr(reader["ItemTare"], "0.00"));
                        item.BatchMGTFlag = BaseUtil.VarToStr(reader["BatchMGTFlag"]);
                        item.ItemStorSaleQty = BaseUtil.VarToFloat(BaseUtil.VarToStr(reader["ItemStorSaleQty"], "0.00"));
                        list.Add(item);
                    }
                    // The finished list is swapped in whole. Until the sort below finishes,
                    // readers can still see it in query order.
                    ItemList = list;
                }
                // Sort codes: 1 is retail price ascending, 2 is retail price descending, 3 is
                // mnemonic code, 4 is ItemStorSaleQty descending, and any other value is Id order.
                switch (stor)
                {
                    case 1:
                        ItemList = ItemList.OrderBy(a => a.RetailPrice).ToList();
                        break;

                    case 2:
                        ItemList = ItemList.OrderByDescending(a => a.RetailPrice).ToList();
                        break;

                    case 3:
                        ItemList = ItemList.OrderBy(a => a.MnemonicCode).ToList();
                        break;

                    case 4:
                        ItemList = ItemList.OrderByDescending(a => a.ItemStorSaleQty).ToList();
                        break;

                    default:
                        ItemList = ItemList.OrderBy(a => a.Id).ToList();
                        break;
                }
                if ((ItemList != null) && (ItemList.Count > 0))
                {
                    // ParentItemList holds the loaded items whose ParentId is non-empty; an empty
                    // load resets it to a new empty list.
                    ParentItemList = ItemList.Where(x => !string.IsNullOrEmpty(x.ParentId)).ToList();
                }
                else
                {
                    ParentItemList = new List<Item>();
                }
            };
            // The thread is started with default settings, so it is a foreground thread and keeps
            // the process alive until the load finishes.
            new Thread(starter1).Start();
        }
        /// <summary>
        /// 刷新商品列表
        /// </summary>
        public static void RefreshItemList(List<Item> objList, string branchId, int stor)
        {

            // When the cache is empty, for example before the background load completes, all
            // incoming changes are dropped.
            if (ItemList.Count() == 0)
            {
                return;
            }

            foreach (Item item in objList)
            {
                // The incoming item's Id is trimmed in place, which also changes the caller's
                // object.
                item.Id = item.Id.Trim();
                // All cached entries with the same Id are collected, but the steps below remove
                // only the first of them.
                List<Item> oldObj = new List<Item>();
                for (int i = 0; i < ItemList.Count(); i++)
                {
                    if (ItemList[i].Id == item.Id)
                    {
                        oldObj.Add(ItemList.ElementAt(i));
                    }
                }
                // && binds tighter than ||, so an entry is removed for a "D" item or a status-2
                // item, but only when a cached entry exists. A "D" item with no cached entry
                // matches nothing below and is ignored.
                if ((item.Func == "D") && (oldObj != null) && (oldObj.Count() > 0)
                    || oldObj.Count() > 0 && item.ItemStatus == "2")
                {
                    ItemList.Remove(oldObj.First());
                    continue;
                }

                // For "A" the full row is reloaded through ItemDAO.SelectItem. A found row
                // replaces the first cached match or is appended. If nothing is found, the cache
                // is left unchanged. Other Func values are ignored.
                if (item.Func == "A")
                {
                    List<Item> newObj = new ItemDAO().SelectItem(branchId, item.Id, "", true, false,false,"",false);
                    if ((newObj != null) && (newObj.Count() > 0))
                    {
                        Item dr = newObj.First();
                        if ((oldObj != null) && (oldObj.Count() > 0))
                        {
                            ItemList.Remove(oldObj.First());
                        }
                        ItemList.Add(dr);
                    }
                }
            }
            // Only codes 1 and 2 are handled here, so 3 and 4 fall to Id order. ParentItemList is
            // not rebuilt by this method.
            switch (stor)
            {
                case 1:
                    ItemList = ItemList.OrderBy(a => a.RetailPrice).ToList();
                    break;

                case 2:
                    ItemList = ItemList.OrderByDescending(a => a.RetailPrice).ToList();
                    break;

                default:
                    ItemList = ItemList.OrderBy(a => a.Id).ToList();
                    break;
            }
        }

        /// <summary>
        /// 列表排序
        /// </summary>
        /// <param name="stor"></param>
        public static void ItemListStor(int stor)
        {
            // Same codes as the sort after loading: 1 and 2 order by retail price up or down, 3 by
            // mnemonic code, 4 by sale quantity descending, and anything else by Id.
            switch (stor)
            {
                case 1:
                    ItemList = ItemList.OrderBy(a => a.RetailPrice).ToList();
                    break;

                case 2:
                    ItemList = ItemList.OrderByDescending(a => a.RetailPrice).ToList();
                    break;

                case 3:
                    ItemList = ItemList.OrderBy(a => a.MnemonicCode).ToList();
                    break;

                case 4:
                    ItemList = ItemList.OrderByDescending(a => a.ItemStorSaleQty).ToList();
                    break;

                default:
                    ItemList = ItemList.OrderBy(a => a.Id).ToList();
                    break;
            }
        }

        /// <summary>
        /// 更新商品销售总量
        /// </summary>
        /// <param name="SaleQtyQueryType"></param>
        /// <param name="ItemStorLastDate"></param>
        public static bool UpdateItemStorSaleQty(int SaleQtyQueryType, string ItemStorLastDate)
        {
            // The end date and the stored last date both hold only a calendar date, so the
            // differences below count whole days.
            string EndDate = DateTime.Now.ToString("yyyy-MM-dd");
            bool IsUpdate = false;
            // Types 0 to 3 use windows of 1, 7, 30 and 90 days. An empty last date defaults to
            // exactly one window ago, so it always triggers an update. For example, type 1 with a
            // last date seven days back gives Days = 7, and the recount runs. Any other type
            // leaves IsUpdate false.
            switch (SaleQtyQueryType){
                case 0:
                    if (string.IsNullOrEmpty(ItemStorLastDate))
                    {
                        ItemStorLastDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
                    }
                    if ((BaseUtil.VarToDate(EndDate)).Subtract(BaseUtil.VarToDate(ItemStorLastDate)).Days >= 1)
                    {
                        IsUpdate = true;
                    }
                    break;
                case 1:
                    if (string.IsNullOrEmpty(ItemStorLastDate))
                    {
                        ItemStorLastDate = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd");
                    }
                    if ((BaseUtil.VarToDate(EndDate)).Subtract(BaseUtil.VarToDate(ItemStorLastDate)).Days >= 7)
                    {
                        IsUpdate = true;
                    }
                    break;
                case 2:
                    if (string.IsNullOrEmpty(ItemStorLastDate))
                    {
                        ItemStorLastDate = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
                    }
                    if ((BaseUtil.VarToDate(EndDate)).Subtract(BaseUtil.VarToDate(ItemStorLastDate)).Days >= 30)
                    {
                        IsUpdate = true;
                    }
                    break;
                case 3:
                    if (string.IsNullOrEmpty(ItemStorLastDate))
                    {
                        ItemStorLastDate = DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd");
                    }
                    if ((BaseUtil.VarToDate(EndDate)).Subtract(BaseUtil.VarToDate(ItemStorLastDate)).Days >= 90)
                    {
                        IsUpdate = true;
                    }
                    break;
            }
            if (IsUpdate)
            {
                // Sales are summed per item over the inclusive date range and truncated to three
                // decimals: a sum of 2.34567 becomes 2345.67, which is cast to 2345 and then
                // becomes 2.345.
                string sqlStr = @"SELECT RetailEntry.ItemId,cast(sum(RetailEntry.ActualQty*1000) as int)/1000.000 as SalesQty
                                                    from Retail,
                                                    RetailEntry
                                                    where Retail.Id = RetailEntry.SheetId
                                                    and Retail.BusinessDate BETWEEN @BeginDate AND @EndDate
                                                    group by RetailEntry.ItemId
                                                     ";
                SQLiteParameter[] dateParameters = new SQLiteParameter[]
                {
                    new SQLiteParameter("@BeginDate", ItemStorLastDate),
                    new SQLiteParameter("@EndDate", EndDate)
                };
                // The sales are read through ExecuteDataTable_Sale, while the item updates below
                // go through ExecuteNonQuery_Base.
                DataTable dt = ExecuteDataTable_Sale(sqlStr, dateParameters);
                // Every item is first reset to 0, so items with no sales in the range end at 0 and
                // not at an old total. One update per sold item is then appended, with single
                // quotes in the id doubled, and the whole batch runs in one call.
                string sql = "update Item set ItemStorSaleQty=0;";
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sql += string.Format("update Item set ItemStorSaleQty={0} where Id='{1}'; ", BaseUtil.VarToFloat(dt.Rows[i]["SalesQty"].ToString()), dt.Rows[i]["ItemId"].ToString().Replace("'", "''"));
                }
                ExecuteNonQuery_Base(sql, new SQLiteParameter[0]);
                // Today's date is stored as the next start date, so the next range starts on and
                // includes today. ItemList is not reloaded here, so the cached quantities change
                // only after LoadCacheItemList runs again.
                new SysSettingDao().UpdateSysSetting("ItemStorLastDate", DateTime.Now.ToString("yyyy-MM-dd"), "按销量排序上次统计销量的日期", string.Empty, "记录上次更新日期用于下次获取销量的起始日期", false);


            }
            // Returns true only when the recount and the date update ran.
            return IsUpdate;
        }
    }
}
