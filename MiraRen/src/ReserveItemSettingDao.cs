/*
 * Stores and reads the per-branch list of quick-sale items kept in ReserveItemSetting. Save
 * replaces a branch's whole list with the rows of a table shaped like GetItemTable's result: it
 * reads the Id and R_index columns. GetItemTable returns that list with display fields for
 * editing. LoadAll expands the same list into Item objects, including branch-level prices. The
 * constructor sets up the shared connection string before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using JalnoVo;
using Quanerel.Core;
using System.Data.SQLite;

namespace MiraRen
{
    /// <summary>
    /// 快捷销售商品设置
    /// </summary>
    public class ReserveItemSettingDao : SQLiteHelper
    {
        public ReserveItemSettingDao()
        { 
            // Runs on every construction, so each new instance prepares the connection string
            // before its queries.
            SQLiteHelper.CreateConnectionString_Base();
        }

        /// <summary>
        /// 获取已服务商品表
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public DataTable GetItemTable(string BranchId)
        {
            DataTable dt = null;

            // R_index is the SQLite rowid, and the list is ordered by it, not by the stored Index
            // column; rows come back in insertion order, and items missing from ITEM drop out
            // through the inner join.
            string sql = @"SELECT ItemId as Id ,
                                                Item.Name as Name,
                                                Item.BarCode ,
                                                Item.MnemonicCode,
                                                r.rowid  as R_index
                                           FROM ReserveItemSetting R 
                                     INNER JOIN ITEM ON ITEM.Id=R.ItemId              
                                          WHERE BranchId=@BranchId            
                                       ORDER BY R_index  ";
            SQLiteParameter[] prams = new SQLiteParameter[] { new SQLiteParameter("@BranchId", BranchId ?? "") };
            dt = SQLiteHelper.ExecuteDataTable_Base(sql, prams);

            return dt;
        }

        /// <summary>
        /// 保存快捷销售商品设置
        /// </summary>
        /// <param name="tab"></param>
        /// <returns></returns>
        public bool Save(DataTable tab, string BranchId)
        {
            bool returnFlage = false;

            try
            {
                // The branch's existing rows are deleted first, so Save replaces the list rather
                // than merging into it. An empty table therefore clears the branch.
                string r = "DELETE FROM ReserveItemSetting WHERE BranchId =@BranchId;  ";
                List<SQLiteParameter> prams = new List<SQLiteParameter>();
                prams.Add(new SQLiteParameter("@BranchId", BranchId ?? ""));
                int rowIndex = 0;
                foreach (DataRow dr in tab.Rows)
                {
                    // Placeholders carry the row number (@ItemId0, @Index0, @ItemId1, …) so every
                    // insert in the single batch binds its own values; @BranchId is shared.
                    r += string.Format("insert into ReserveItemSetting (ItemId,BranchId, [Index]) values(@ItemId{0},@BranchId,@Index{0}) ; ",
                        rowIndex);
                    prams.Add(new SQLiteParameter("@ItemId" + rowIndex, Convert.ToString(dr["Id"])));
                    // The incoming R_index is stored in Index, while the new rows get fresh rowids
                    // in table order, which GetItemTable later reports as R_index.
                    prams.Add(new SQLiteParameter("@Index" + rowIndex, Convert.ToString(dr["R_index"])));
                    rowIndex++;
                }
                // True when the batch reports a positive affected-row count; any exception from
                // building or running the batch reaches the caller unchanged.
                returnFlage = SQLiteHelper.ExecuteNonQuery_Base(r, prams.ToArray()) > 0;
            }
                catch( Exception)
            {
                throw;
            }

            return returnFlage;
        }


        /// <summary>
        /// 获取全部商品信息
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public List<Item> LoadAll(string branchId)
        {
            List<Item> list = new List<Item>();
            // The inner joins on both unit tables drop items whose unit or delivery unit has no
            // UNIT row. ItemBranch is optional: branchprice becomes 0 without it, while retail and
            // VIP prices fall back to the item's own.
            string sql = @"select item.id
                                    ,item.barcode
                                    ,item.name
                                    ,cast(ifnull(ItemBranch.retailprice,0)as double) as branchprice
                                    ,cast(ifnull( ItemBranch.retailprice,item.retailprice )as double) retailprice
                                    ,cast(ifnull( itembranch.vipprice,item.vipprice)as double) vipprice
                                    ,item.mnemoniccode
                                    ,item.itemclsid
                                    ,unit.Name unitName
                                    ,item.RetailSetPriceFlag
                                    ,item.ParentId
                                    ,item.IsNewItem   
                                    ,item.ServesItemFlag   
                                    ,item.StockFlag  
                                    ,item.ItemStatus
                                    ,item.DeliveryUnitFactor
                                    ,item.DeliveryUnit
                                    ,D.name DeliveryUnitName
                                    ,item.DisplayObsoleteFlag
                                    ,ifnull(item.BulkItemFlag,'0')as BulkItemFlag
                               from ReserveItemSetting a
                         inner join item  on a.itemid=item.id  
                         inner join unit D on item.DeliveryUnit = D.id   
                         inner join UNIT on UNIT.Id = item.unitid      
                          LEFT JOIN ItemBranch ON ITEM.ID = ItemBranch.ITEMID  and ItemBranch.BranchId=@branchId
                              where a.branchid=@branchId  ";

            var param = new List<SQLiteParameter>();
            param.Add(new SQLiteParameter("@branchId", branchId));
            System.Data.DataTable data = SQLiteHelper.ExecuteDataTable_Base(sql, param.ToArray());
            // A null result yields an empty list rather than null.
            if (data != null)
            {
                foreach (DataRow row in data.Rows)
                {
                    Item item = new Item();
                    item.Id = row["id"].ToString();
                    item.BarCode = row["barcode"].ToString();
                    item.ItemName = row["name"].ToString();
                    // Prices are read through their string form and converted with
                    // BaseUtil.VarToFloat.
                    item.BranchPrice =BaseUtil.VarToFloat( row["branchprice"].ToString());
                    item.RetailPrice = BaseUtil.VarToFloat( row["retailprice"].ToString());
                    item.ViplPrice = BaseUtil.VarToFloat( row["vipprice"].ToString());
                    item.MnemonicCode = row["mnemoniccode"].ToString();
                    item.ItemClsId = row["itemclsid"].ToString();
                    item.UnitName = row["unitName"].ToString();
                    item.RetailSetPriceFlag = row["RetailSetPriceFlag"].ToString();
                    item.ParentId = row["ParentId"].ToString();
                    item.ServesItemFlag = BaseUtil.VarToStr(row["ServesItemFlag"]);
                    item.StockFlag = BaseUtil.VarToStr(row["StockFlag"]);
                    item.ItemStatus = BaseUtil.VarToStr(row["ItemStatus"]);
                    item.DeliverySize = BaseUtil.VarToStr(row["DeliveryUnitFactor"]);
                    item.DeliveryUnit = BaseUtil.VarToStr(row["DeliveryUnit"]);
                    item.DeliveryUnitName = BaseUtil.VarToStr(row["DeliveryUnitName"]);
                    item.DisplayObsoleteFlag = BaseUtil.VarToStr(row["DisplayObsoleteFlag"]);
                    item.BulkItemFlag = BaseUtil.VarToStr(row["BulkItemFlag"]);
                    list.Add(item);
                }
            }

            return list;

        }


    }
}
