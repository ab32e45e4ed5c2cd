/*
 * Reads stock figures from Stock and from related item, branch, target, batch and sales tables.
 * These serve item and branch lookups, over- and under-stock warnings, expiry counts and a helper
 * panel for documents. Each method builds one query or procedure call and runs it through the
 * inherited Context. It returns either a data reader or a single value converted with BaseUtil.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class StockDao : BaseDao
    {
        /// <summary>
        /// Values are spliced in through SqlUtil.GetSQLValue. BranchId goes into an IN list, while
        /// ItemId, ItemName and Barcode are compared with LIKE, so wildcards must come from the
        /// caller. Rows with zero stock are left out; negative stock is kept. Because of the LIKE
        /// conditions on b.Name and b.Barcode, stock rows with no matching item drop out despite
        /// the left join, since NULL never matches LIKE.
        /// </summary>
        public IDataReader SelectStockItemQty(string BranchId, string ItemId, string Barcode, string ItemName)
        {
            string strSQL = "select a.FlowId as FlowId,a.BranchId as BranchId,d.Name as BranchName,a.ItemId as ItemId,\r\n                             b.Name as ItemName,b.Barcode as Barcode,b.UnitId as UnitId,c.Name as UnitName,b.Size as Size,\r\n                            a.StockQty as StockQty,\r\n                             a.CostPrice as CostPrice,a.StockAmt as StockAmt,\r\n                             a.InTransitInQty as InTransitInQty,a.InTransitOutQty as InTransitOutQty,\r\n                             a.InTransferQty as InTransferQty,a.CurPurchasePrice as CurPurchasePrice from Stock a  \r\n                             left join Item b on b.Id = a.ItemId \r\n                             left join Unit c on c.Id = b.UnitId\r\n                             left join Branch d on d.Id = a.BranchId  where a.BranchId in(" + SqlUtil.GetSQLValue(BranchId) + ") and a.ItemId like " + SqlUtil.GetSQLValue(ItemId) + " and b.Name like " + SqlUtil.GetSQLValue(ItemName) + "and b.Barcode like " + SqlUtil.GetSQLValue(Barcode) + " and a.StockQty<>0  ";
            return Context.GetRecordReader(strSQL);
        }
        /// <summary>
        /// Shows item stock at the AroundBranchId branches set up in AroundBranchSetting for a POS
        /// branch. Each filter is appended only when its argument is non-empty, while all five
        /// parameters are always sent. Barcode and name match anywhere in the text; item and branch
        /// ids must match exactly.
        /// </summary>
        public IDataReader SelectStockItemQtyBranch(string OperPOSBranchId, string ItemId, string Barcode, string ItemName, string BranchId)
        {
            IDataReader dr = null;
            try
            {
                // Stock of zero or less is shown as a fixed text instead of a number. The inner
                // joins to Item and Branch F drop around branches that have no Stock rows, even
                // though Stock is left-joined.
                string strSql = @"SELECT  D.Id AS ItemId
		                              ,D.Name AS ItemName
		                              ,D.Barcode AS Barcode
		                              ,F.Name  as BranchName
		                              ,(case when C.StockQty>0 then  CONVERT(varchar(20),C.StockQty) else '无' END) as StockQty
		                              ,Unit.Name AS   UnitName
		                              ,D.Size AS Size
		                              FROM Branch A
	                              INNER JOIN AroundBranchSetting B ON A.Id = B.BranchId 
	                              LEFT  JOIN Stock C ON B.AroundBranchId = C.BranchId
	                              INNER JOIN Item D ON C.ItemId= D.Id
	                              INNER JOIN Branch F ON B.AroundBranchId=F.Id
	                              LEFT  JOIN Unit ON D.UnitId= Unit.Id  WHERE 1=1 ";
                // WHERE 1=1 lets every optional condition start with AND.
                if (!string.IsNullOrEmpty(OperPOSBranchId))
                {
                    strSql = strSql + " AND A.Id = @OperPOSBranchId ";
                }
                if (!string.IsNullOrEmpty(ItemId))
                {
                    strSql = strSql + " AND D.Id = @ItemId ";
                }
                if (!string.IsNullOrEmpty(Barcode))
                {
                    strSql = strSql + " AND D.Barcode LIKE '%' + @Barcode + '%' ";
                }
                if (!string.IsNullOrEmpty(ItemName))
                {
                    strSql = strSql + " AND D.Name LIKE '%' + @ItemName + '%' ";
                }
                if (!string.IsNullOrEmpty(BranchId))
                {
                    strSql = strSql + " AND B.AroundBranchId  = @BranchId ";
                }
                dr = Context.GetRecordReader(strSql, new SqlParameter[]
                {
                    new SqlParameter("@OperPOSBranchId", OperPOSBranchId ?? ""),
                    new SqlParameter("@ItemId", ItemId ?? ""),
                    new SqlParameter("@Barcode", Barcode ?? ""),
                    new SqlParameter("@ItemName", ItemName ?? ""),
                    new SqlParameter("@BranchId", BranchId ?? "")
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }
        public IDataReader GetStockByItemBranch(string branchId, string itemId)
        {
            // Returns the branch's Stock row for the item, but CostPrice comes from
            // dbo.Bi_Fn_Get_Item_CostPrice instead of the stored column; no row gives an empty
            // reader.
            string strsql = "SELECT BranchId,ItemId,StockQty,dbo.Bi_Fn_Get_Item_CostPrice(@BranchId,@ItemId) as CostPrice ,StockAmt,InTransitInQty,InTransitOutQty,InTransferQty,CurPurchasePrice,OperDate FROM dbo.Stock";
            strsql += " WHERE BranchId=@BranchId AND ItemId=@ItemId ";
            return Context.GetRecordReader(strsql, new SqlParameter[] { new SqlParameter("@BranchId", branchId ?? ""), new SqlParameter("@ItemId", itemId ?? "") });
        }
        /// <summary>
        /// 获取超额或少报预警
        /// </summary>
        /// <param name="Operator"></param>
        /// <returns></returns>
        public IDataReader GetStockWarn(string Operator)
        {
            // Lists stock outside its target range at in-use branches granted to the operator.
            // Example: MinQty 5 and MaxQty 50 list StockQty 3 or 60 but not 5 or 50. Items without
            // a StockTarget row never appear, because all four tables are inner-joined.
            string strSql = " select Branch.Name as BranchName,Item.Id as ItemId,Item.Name as ItemName,Stock.StockQty as StockQty from Stock,StockTarget,Item,Branch ";
            strSql += " where Stock.ItemId = StockTarget.ItemId and Stock.BranchId = Branch.Id and Stock.BranchId = StockTarget.BranchId and Branch.UseFlag='1' ";
            strSql += " and Stock.ItemId = Item.Id and (Stock.StockQty < StockTarget.MinQty or Stock.StockQty > StockTarget.MaxQty) ";
            strSql += " and Stock.BranchId in (SELECT BranchId FROM dbo.OperatorBranchGrant where OperId=@OperId) ";
            return Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@OperId", Operator ?? "") });
        }

        /// <summary>
        /// 获得组合商品库存数据
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public IDataReader GetStockBulkItem(string ItemId, string BranchId)
        {
            // Returns the stock of each bulk item whose BulkItemEntry contains ItemId, at the
            // branch; the condition on b.ItemId makes the left join behave as an inner join, and
            // an item in several bulk items gives several rows.
            string strSql = "SELECT a.itemid,a.branchId,a.stockAmt,a.stockQty FROM stock a  LEFT JOIN dbo.BulkItemEntry b ON a.ItemId = b.BulkItemId WHERE b.ItemId = @ItemId AND a.BranchId = @BranchId ";
            return Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? ""), new SqlParameter("@BranchId", BranchId ?? "") });
        }
        /// <summary>
        /// 获取有效预警
        /// </summary>
        /// <param name="Operator"></param>
        /// <returns></returns>
        public IDataReader GetItemValidDate(string Operator)
        {
            // Returns one row counting batches at the operator's granted branches whose validity
            // date is on or before today plus the item's DisPreDays, so past-due batches count
            // too. Example: DisPreDays 7 counts batches due within the next seven days. A null
            // DisPreDays, or a missing item, makes the comparison unknown and leaves the batch
            // out.
            string strSql = @" select COUNT(ItemId) as Count  from ItemBatchStock 
             left join Item on ItemBatchStock.ItemId = Item.Id where ItemBatchStock.BranchId in ( 
              SELECT BranchId  FROM dbo.OperatorBranchGrant
              where OperId=@OperId
              )
              and ItemBatchStock.ValidityDate is not null
              and ItemBatchStock.ValidityDate <= GETDATE() + Item.DisPreDays ";
            return Context.GetRecordReader(strSql, new SqlParameter[] { new SqlParameter("@OperId", Operator ?? "") });
        }
        /// <summary>
        /// 获取单据辅助项目信息
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="branchId"></param>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public IDataReader GetSheetHelpItemInfo(string itemId, string branchId, string supplierId, int day)
        {
            // One row for the item. Purchase price falls back from ItemSup for the supplier to
            // Item, retail price from ItemBranch to Item, and missing stock gives zeros. day is
            // formatted into the text as {3}, while item, branch and supplier are sent as
            // parameters.
            string strSql = string.Format(@" select ISNULL(c.PurchasePrice,isnull(a.PurchasePrice,0)) as PurchasePrice,
                                                    ISNULL(b.CostPrice,0) as CostPrice,
                                                    ISNULL(d.RetailPrice,ISNULL(a.RetailPrice,0)) as RetailPrice,
                                                    a.Size as ItemSize,
                                                    ISNULL(b.StockQty,0) as StockQty,
                                                    ISNULL(b.StockAmt,0) as StockAmt,
                                                    convert(numeric(12,3),ISNULL(t.SumQty,0)) as RecentsalesNum,
                                                    CEILING(case when isnull(b.StockQty,0) <= 0 then 0
                                                                 when isnull(t.SumQty,0) <=0 then b.StockQty*{3}
                                                                 else b.StockQty*{3}/t.SumQty end ) as Saleday,
                                                    ISNULL(b.InTransitInQty,0) as PurchaseOnway,
                                                    ISNULL(b.InTransitOutQty,0) as SaleOnway,
                                                    a.SupplierId,
                                                    convert(numeric(12,3),ISNULL(t.SalesQty,0)) as RecentSalesQty
                                               from Item a 
                                          left join Stock b on a.Id = b.ItemId and b.BranchId = @BranchId 
                                          left join ItemSup c on a.Id = c.ItemId  and c.SupplierId = @SupplierId
                                          left join ItemBranch d on a.Id = d.ItemId  and d.BranchId = @BranchId
                                          left join (select t.ItemId,
                                                            SUM(t.SumQty) as SumQty,
                                                            SUM(t.SalesQty) as SalesQty from (
                                                                            select RetailEntry.ItemId as ItemId,
                                                                                   SUM(isnull(ActualQty,0)*UnitFactor) as SumQty,
                                                                                   0 as SalesQty
                                                                              from Retail 
                                                                         left join RetailEntry on Retail.Id = RetailEntry.SheetId 
                                                                             where Retail.BranchId = @BranchId
                                                                               and RetailEntry.ItemId = @ItemId
                                                                               and Retail.OperDate between convert(varchar(10),GETDATE()-{3},120) and convert(varchar(10),DATEADD(DAY,1,GETDATE()),120)
                                                                          group by ItemId
                                                                             union
                                                                            select SalesTicketEntry.ItemId as ItemId,
                                                                                   SUM(isnull(ActualQty,0)) as SumQty,
                                                                                   SUM(isnull(ActualQty,0)) as SalesQty
                                                                              from SalesTicket
                                                                         left join SalesTicketEntry on SalesTicket.Id = SalesTicketEntry.SheetId
                                                                             where SalesTicket.BranchId = @BranchId
                                                                               and SalesTicketEntry.ItemId = @ItemId
                                                                               and SalesTicket.ApproveDate between convert(varchar(20),GETDATE()-{3},120) and convert(varchar(20),GETDATE(),120)
                                                                               and SalesTicket.ApproveFlag = '1' 
                                                                          group by ItemId
                                                                             union
                                                                            select SalesReturningEntry.ItemId as ItemId,
                                                                                   SUM(isnull(ActualQty,0))*(-1) as SumQty,
                                                                                   SUM(isnull(ActualQty,0))*(-1) as SalesQty
                                                                                from SalesReturning
                                                                            left join SalesReturningEntry on SalesReturning.Id = SalesReturningEntry.SheetId
                                                                                where SalesReturning.BranchId = @BranchId
                                                                                and SalesReturningEntry.ItemId = @ItemId
                                                                                and SalesReturning.ApproveDate between convert(varchar(20),GETDATE()-{3},120) and convert(varchar(20),GETDATE(),120)
                                                                                and SalesReturning.ApproveFlag = '1' 
                                                                            group by ItemId
                                                                            ) as t group by t.ItemId
                                                     ) as t on t.ItemId = a.Id
                                              where a.Id = @ItemId ", itemId, branchId, supplierId, day);
            // Recent quantity covers the last day days: retail quantities times UnitFactor from
            // midnight day days ago to midnight tomorrow, plus approved tickets, minus approved
            // returns; RecentSalesQty omits retail. Saleday rounds stock*day/quantity up: 30 on
            // hand and 60 sold in 30 days give 15. No stock gives 0, and stock without positive
            // sales gives stock*day.
            return Context.GetRecordReader(strSql, new SqlParameter[]
            {
                new SqlParameter("@ItemId", itemId ?? ""),
                new SqlParameter("@BranchId", branchId ?? ""),
                new SqlParameter("@SupplierId", supplierId ?? "")
            });
        }
        /// <summary>
        /// 检查是否有库存数据,5.6.1保留方法
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public bool IsExistStock(string branchId)
        {
            // Any StockFlow row for the branch makes this true.
            string strSql = " select count(1) from StockFlow where BranchId =@BranchId ";
            return Convert.ToInt32(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@BranchId", branchId ?? "") })) > 0;
        }
        /// <summary>
        /// 获取销售员辅助项目信息.
        /// </summary>
        /// <param name="operId"></param>
        /// <param name="SuperGrantFlag"></param>
        /// <param name="itemId"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public IDataReader GetOperItemBranchStockRetail(string operId, string SuperGrantFlag, string itemId, int day)
        {
            // The procedure receives its arguments by position in the order OperId,
            // SuperGrantFlag, ItemId, Day, so this order must match the procedure's parameter
            // list.
            string strSql = " exec St_Pr_GetOperItemBranchStockRetail @OperId,@SuperGrantFlag,@ItemId,@Day";
            return Context.GetRecordReader(strSql, new SqlParameter[]
            {
                new SqlParameter("@OperId", operId ?? ""),
                new SqlParameter("@SuperGrantFlag", SuperGrantFlag ?? ""),
                new SqlParameter("@ItemId", itemId ?? ""),
                new SqlParameter("@Day", day)
            });
        }
        /// <summary>
        /// 查询成本价
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns> 
        public double GetItemCostPrice(string itemid, string branchId)
        {
            // Uses the same cost function as GetStockByItemBranch, converted to double by
            // BaseUtil.VarToFloat.
            string strSql = " select dbo.Bi_Fn_Get_Item_CostPrice(@BranchId,@ItemId) ";
            return BaseUtil.VarToFloat(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@BranchId", branchId ?? ""), new SqlParameter("@ItemId", itemid ?? "") }));
        }

        /// <summary>
        /// Item查询当前库存数量
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public double GetItemStockQty(string itemId)
        {
            // No branch filter, sum or ordering: the query can match one row per branch, and only
            // one value is returned. Rows with zero stock are skipped.
            string strSql = "select StockQty from Stock where ItemId = @ItemId and StockQty!=0";
            return BaseUtil.VarToFloat(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@ItemId", itemId ?? "") }));
        }
        /// <summary>
        /// Item查询当前库存上限
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public double GetItemStockLimitMaxQty(string itemId, string branchId)
        {
            // Reads the MaxQty of the item's StockTarget row at the branch, the same upper limit
            // GetStockWarn compares against.
            string strSql = "SELECT MaxQty FROM dbo.StockTarget where ItemId = @ItemId and branchId=@BranchId";
            return BaseUtil.VarToFloat(Context.GetScalar(strSql, new SqlParameter[] { new SqlParameter("@ItemId", itemId ?? ""), new SqlParameter("@BranchId", branchId ?? "") }));
        }
    }
}
