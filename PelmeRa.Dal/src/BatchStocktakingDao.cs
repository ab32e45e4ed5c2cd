/*
 * Reads batch-managed stock for stocktaking. One method checks a counted quantity against a
 * batch's stock. The other two return data readers over a sheet's batch stock flow rows and over
 * all batches of an item at a branch. All three run their SQL through the inherited Context and
 * hand the readers to the caller unread.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    /// <summary>
    /// 盘点管理-－批次管理盘点
    /// </summary>
    public class BatchStocktakingDao : BaseDao
    {
        /// <summary>
        /// Returns true when the counted quantity is more than the batch holds. It returns false
        /// when the quantity fits, when no batch row exists, or when the batch has no
        /// ProductionDate. An empty or null BatchId, BranchId or ItemId returns true before any
        /// query runs.
        /// </summary>
        public bool CheckBatchStock(string BatchId, string BranchId, string ItemId, double ActualQty)
        {
            if (string.IsNullOrEmpty(BatchId) || string.IsNullOrEmpty(BranchId) || string.IsNullOrEmpty(ItemId)) { return true; }
            // A graded item (GradeItemFlag '1' with a ParentId longer than one character) is
            // checked against its parent's batch stock, so the lookup swaps ItemId for the parent
            // id.
            string sql = " select ParentId from Item where Id=@ItemId and len(Item.ParentId)>1 and Item.GradeItemFlag='1' ";
            object parentId = Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId) });
            string itemparentid = (parentId == null ? "" : parentId.ToString());
            if (!string.IsNullOrEmpty(itemparentid))
            {
                ItemId = itemparentid;
            }
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();  
            // The case yields 1 for a batch without ProductionDate, which reads as enough stock;
            // otherwise it yields StockQty minus the counted quantity. Example: StockQty 10 with
            // ActualQty 12 gives -2 and the method returns true, while ActualQty 10 gives 0 and it
            // returns false.
            strSql.Append(string.Format(@" select case when ProductionDate is null 
					                                   then 1 
					                                   else StockQty - {0} end 
                                         from BatchManagementStock 
                                        where BranchId = @BranchId and ItemId = @ItemId and BatchId = @BatchId ", ActualQty));
           
            object stockNum = Context.GetScalar(strSql.ToString(), new SqlParameter[]
            {
                new SqlParameter("@BranchId", BranchId),
                new SqlParameter("@ItemId", ItemId),
                new SqlParameter("@BatchId", BatchId)
            });
            // No matching batch row gives a null scalar, which is reported as not exceeding the
            // stock.
            if (stockNum ==null)
                return   false;
            else {
                // Zero counts as sufficient; only a strictly negative difference reports a
                // shortfall.
                if (Convert.ToDecimal(stockNum) >= 0)
                    return   false;
                else
                    return true;
            }
                  
        }
        /// <summary>
        /// 获取某单据的批次库存流水
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public IDataReader GetBatchManagementStockFlowBySheetId(string SheetId)
        {
            // Returns batch, IO flag, sequence, item and quantity for each flow row recorded under
            // the sheet; a null SheetId is sent as an empty string.
            IDataReader dr = null;
            try
            {
                string strSql = @"SELECT  a.BatchId,
                                          a.IOFlag,
                                          a.Sequence,
                                          a.ItemId, 
                                          a.ActualQty
                                FROM BatchManagementStockFlow a
                                WHERE a.SheetId = @SheetId ";
                dr = Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@SheetId", SheetId ?? "") });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }
        public IDataReader GetBatchManagementStockTwoDate(string branchId, string itemId)
        {
            // Lists every batch of the item at the branch with its quantity, production date and
            // validity date; null arguments are sent as empty strings.
            IDataReader dr = null;
            try
            {
                string strSql = @" SELECT BatchId,StockQty,ProductionDate,ValidityDate from BatchManagementStock 
                                             where BranchId= @BranchId and ItemId =@ItemId ";
                dr = Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@BranchId", branchId ?? ""), new SqlParameter("@ItemId", itemId ?? "") });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }
    }
}
