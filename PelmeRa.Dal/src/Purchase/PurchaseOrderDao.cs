/*
 * Queries and updates purchase orders. SearchNeedMergeSheet lists unapproved orders that are still
 * valid today and belong to the operator or to salesmen returned for the operator. Optional
 * supplier, branch and sheet-id filters narrow the list, and an extra SQL fragment is added last.
 * The other members read an order's VoucherId, find orders by VoucherId, reset a PurchasePaln
 * row's ChangeStatus to '0', and list 'ZC' item ids for a supplier and branch.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Purchase;
using PelmeRa.Dal;

namespace PelmeRa.Dal.Purchase
{
    public class PurchaseOrderDao : BaseDao
    {
        /// <summary>
        /// 搜索待合并的采购订单
        /// </summary>
        public IDataReader SearchNeedMergeSheet(string OperId, string SupplierId,string BranchId,string SheetIds,string strSql)
        {
            // ValidityDate is compared with today's date at 00:00 in text form, so an order whose
            // ValidityDate is today is still listed.
            string sql = @" select a.Id,
                                         b.Name as SupplierName,
                                         c.Name as BranchName,
                                         d.Name as OperName,
                                         a.OperDate,
                                         a.Amount,
                                         a.Memo 
                                    from PurchaseOrder a 
                               left join Supplier b on b.Id = a.SupplierId 
                               left join Branch c on c.Id = a.BranchId 
                               left join Operator d on d.Id = a.OperId 
                                   where a.ApproveFlag = '0' 
                                     and a.ValidityDate >= convert(varchar(10),getdate(),120) + ' 00:00' 
                                     and (a.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan(@OperId)) or a.OperId=@OperId) ";
            // A filter is appended only when its value is non-empty, but all four parameters are
            // always bound; a parameter whose clause was left out is simply not referenced.
            if (!string.IsNullOrEmpty(SupplierId))
            {
                sql = sql + " and a.SupplierId = @SupplierId";
            }
            if (!string.IsNullOrEmpty(BranchId))
            {
                sql = sql + " and a.BranchId = @BranchId";
            }
            if (!string.IsNullOrEmpty(SheetIds))
            {
                // Sheet ids are split on ';', so "A;B" matches orders A and B.
                sql = sql + " and a.Id in (SELECT SplitContent FROM Sys_Fn_Split_By_Char(@SheetIds,';')) ";
            }
            // strSql is appended after every filter, so it must start with its own connector, such
            // as " and ...", or be an ORDER BY clause.
            sql += strSql;
            IDataReader dataReader = Context.GetRecordReader(sql,
                new SqlParameter("@OperId", OperId ?? ""),
                new SqlParameter("@SupplierId", SupplierId ?? ""),
                new SqlParameter("@BranchId", BranchId ?? ""),
                new SqlParameter("@SheetIds", SheetIds ?? ""));
            return dataReader;
        }

        public string GetVoucherId(string key)
        {
            string sql = "select VoucherId from PurchaseOrder where id=@Id";
            return BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter("@Id", key ?? "")));
        }

        public void UpdatePlan(string key) {
            // This writes PurchasePaln, not PurchaseOrder, so key is a plan Id.
            string sql = "update PurchasePaln set ChangeStatus ='0'  where id=@Id";
            Context.Execute(sql, new SqlParameter("@Id", key ?? ""));
        }

        public DataTable GetTbVoucherId(string voucherId)
        {
            string sql = "select id from  PurchaseOrder where VoucherId=@VoucherId";
            IDataReader reader = Context.GetRecordReader(sql, new SqlParameter("@VoucherId", voucherId ?? ""));
            // The reader becomes a one-column DataTable listing every order that references the
            // voucher.
            return DbUtil.ConvertTable(reader);
        }

        /// <summary>
        /// 获取店铺的商品数据
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public virtual DataTable GetAutoPurchaseSelf(string SupplierId, string BranchId) {
            // The WHERE conditions on b drop items that have no matching branch row. The join
            // matches on SupplierId alone, so an item repeats once for each DeliveryItemBranch row
            // of that supplier and branch.
            string sql = @"select ItemId as Id  From DeliveryItem i
									left join  DeliveryItemBranch  b on  i.SupplierId = b.SupplierId
									where i.SupplierId = @SupplierId and b.BranchId =@BranchId  and i.Dtype = 'ZC' and b.Dtype ='ZC'";
            return DbUtil.ConvertTable(Context.GetRecordReader(sql,
                new SqlParameter("@SupplierId", SupplierId ?? ""),
                new SqlParameter("@BranchId", BranchId ?? "")));
        }
    }
}
