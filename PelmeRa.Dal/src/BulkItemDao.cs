/*
 * Answers lookups about the bulk item relations kept in BulkItem and BulkItemEntry. IsExistSheet
 * lists the kinds of document that already reference an item. IsBulkItem and IsExistItem test
 * whether an item is already tied to a bulk record. CheckBulkItem and CheckBulkDelete look for
 * BulkStockFlow rows belonging to a sheet's items. GetBulkItemEntryList maps a comma-separated id
 * list to bulk sheet ids through parameters built by BuildInList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Data;
using LanteTec.Dal;
using Newtonsoft.Json;

namespace PelmeRa.Dal
{
   public class BulkItemDao:BaseDao
    {
        /// <summary>
        /// 判断商品是否已经存在单据
        /// </summary>
        /// <param name="ItemId">商品id</param>
        /// <returns></returns>
        public IDataReader IsExistSheet(string ItemId)
        {
            // Each branch tags item ids with a document label, the first one using ItemCombine's
            // ParentItemId. UNION drops duplicate pairs, so the reader yields one row per document
            // kind that holds the item. ReceivingNoteEntry is read under two labels, so an item
            // found there yields two rows.
            string sql = @"select * from (
                      select a.ParentItemId ItemId, '组合拆分单' as SheetName from ItemCombine a
                union select a.ItemId, '组合拆分单明细' as SheetName from ItemCombineEntry a
                union select a.ItemId, '配送收货单' as SheetName from DeliveryReceivingEntry a 
                union select a.ItemId, '配退收货单' as SheetName from DeliveryReturnReceivingEntry a 
                union select a.ItemId, '配退申请单' as SheetName from DeliveryReturnRequestEntry a 
                union select a.ItemId, '配退单' as SheetName from DeliveryReturningEntry a 
                union select a.ItemId, '配送单' as SheetName from DeliveryEntry a 
                union select a.ItemId, '赠送入库单' as SheetName from PresentEntryEntry a 
                union select a.ItemId, '移仓单' as SheetName from TransferInternalEntry a 
                union select a.ItemId, '盘点录入单' as SheetName from StocktakingEntry a 
                union select a.ItemId, '验收入库单' as SheetName from ReceivingNoteEntry a 
                union select a.ItemId, '快速盘点单' as SheetName from BriefStocktakingEntry a 
                union select a.ItemId, '销售退货单' as SheetName from SalesReturningEntry a 
                union select a.ItemId, '采购退货单' as SheetName from ReturningEntry a 
                union select a.ItemId, '销售单' as SheetName from SalesTicketEntry a 
                union select a.ItemId, '生鲜验收入库单' as SheetName from ReceivingNoteEntry a 
                union select a.ItemId, '调拨出库单' as SheetName from TransferOutEntry a 
                union select a.ItemId, '调拨入库单' as SheetName from TransferInEntry a
                union select a.ItemId, '零售单' as SheetName from RetailEntry a
            ) tb where tb.ItemId =@ItemId";

            return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? string.Empty) });
        }

        /// <summary>
        /// 判断是否明细中的商品
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="type">查询类型 : 1时只查询拼散关系表BulkId ; 2时只查询散装单Id; 默认查询所有</param>
        /// <returns></returns>
        public bool IsBulkItem(string ItemId,int type)
        {
            string sql = "";

            // Type 1 matches the BulkItemId column, type 2 the ItemId column, and any other value
            // matches either one. Each clause carries its own leading space because it is appended
            // directly after "where".
            switch (type)
            {
                case 1:
                    sql = " a.BulkItemId =@ItemId";
                    break;
                case 2:
                    sql = " a.ItemId=@ItemId";
                    break;
                default:
                    sql = " a.BulkItemId =@ItemId or a.ItemId=@ItemId";
                    break;
            }

            sql = "select count(0) from BulkItemEntry a where" + sql;
            // True when at least one BulkItemEntry row matches; a null ItemId is bound as an empty
            // string.
            return BaseUtil.VarToInt(this.Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? string.Empty) })) > 0;
        }

        /// <summary>
        /// 判断商品是否存在其他散装表
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="ItemId"></param>
        /// <returns>存在：返回记录；不存在：返回空</returns>
        public IDataReader IsExistItem(string parentId, string ItemId)
        {
            // Finds entries of the item that belong to a bulk sheet other than parentId. The <>
            // test is not true when b.Id is NULL, so entries with no BulkItem row are left out as
            // well, despite the left join.
            string sql = @"select a.* from BulkItemEntry a left join BulkItem b on a.BulkItemId=b.id
                        where b.Id<>@ParentId and a.ItemId=@ItemId";

            return this.Context.GetRecordReader(sql, new SqlParameter[] {
                new SqlParameter("@ParentId", parentId ?? string.Empty),
                new SqlParameter("@ItemId", ItemId ?? string.Empty) });
        }

        /// <summary>
        /// 判断拆分单是否有商品
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public IDataReader CheckBulkItem(string key)
        {
            // Lists the distinct items of the given sheet that already have BulkStockFlow rows; an
            // empty reader means none of them has stock movement.
            string sql = @"select distinct ItemId from BulkStockFlow 
                    where ItemId in (select ItemId from BulkItemEntry where BulkItemId = @BulkItemId)";
            return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@BulkItemId", key ?? string.Empty) });
        }

        /// <summary>
        /// 判断散装单是否可以删除，当有子表明细对应库存记录时，无法删除
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public bool CheckBulkDelete(string ItemId)
        {
            // Runs the same test as CheckBulkItem but returns a count. The argument is bound to
            // @BulkItemId, so it is a bulk sheet id, and true means at least one of the sheet's
            // items has stock records.
            string sql = @"select count(0) from BulkStockFlow 
                    where ItemId in (select ItemId from BulkItemEntry where BulkItemId = @BulkItemId)";
            return BaseUtil.VarToInt(this.Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@BulkItemId", BaseUtil.VarToStr(ItemId) ?? string.Empty) })) > 0;
        }

        /// <summary>
        /// 根据商品id组获取商品对应的拆分单
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public IDataReader GetBulkItemEntryList(string ids)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // With no ids the list stays NULL, and IN (NULL) matches no row, so the reader is
            // empty rather than the statement being malformed.
            string inList = "NULL";
            if(!string.IsNullOrEmpty(ids))
            {
                inList = BuildInList(ids, parameters);
            }
            string sql = string.Format(@"
                SELECT BulkItemId, ItemId FROM BulkItemEntry 
                    WHERE ItemId IN ({0})", inList);
            return this.Context.GetRecordReader(sql, parameters.ToArray());
        }

        private static string BuildInList(string ids, List<SqlParameter> parameters)
        {
            List<string> names = new List<string>();
            foreach (string id in ids.Split(','))
            {
                string name = "@Id" + parameters.Count;
                parameters.Add(new SqlParameter(name, id.Trim().Trim('\'')));
                names.Add(name);
            }
            return string.Join(",", names.ToArray());
        }
    }
}
