/*
 * Supports receiving notes. It computes how much of a source order or supplier delivery is still
 * open to receive, checks whether a voucher is already used, and looks up related documents and
 * the last approved receipt. It also bumps print counts, checks references, and reads approval
 * flags for a list of ids. The open-quantity check subtracts the quantities that other receiving
 * notes booked against the voucher from the source quantity. The id-list methods split a comma
 * list into one parameter per id and return readers of Id and ApproveFlag.
 */
using System;
using System.Data;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Purchase;
using PelmeRa.Dal;
using System.Data.SqlClient;

namespace PelmeRa.Dal.Purchase
{
    public class ReceivingNoteDao : BaseDao
    {
        /// <summary>
        /// Returns the open quantity for one item and barcode: the source quantity minus what other
        /// receiving notes with this VoucherId recorded. The note whose Id equals id is excluded,
        /// so a note being edited does not count its own lines.
        /// </summary>
        public double GetOrderQtyByBarcode(string sheetId, string itemId, string barcode,string id,string branchId)
        {
            string sql = "";
            if (!string.IsNullOrEmpty(sheetId))
            {
                // Sheets whose id begins with PZ are read from SupplierDeliveryEntry and are
                // filtered by branch on both sides. Any other sheet reads PurchaseOrderEntry and
                // has no branch filter.
                if (sheetId.IndexOf("PZ") == 0)
                {
                    // For example, 10 delivered, with other notes receiving 4 and 3, gives 3. Each
                    // SUM is wrapped in ISNULL so that no rows count as 0. The LEFT JOIN with
                    // ISNULL(c.ActualQty,0) adds 0 for a note that has no line for this item.
                    sql=@"declare @SumPurchaseActualQty numeric(12,3)  
declare @SumReceivingActualQty numeric(12,3)  
set @SumPurchaseActualQty=0   
set @SumReceivingActualQty=0 
select @SumPurchaseActualQty=ISNULL(Sum(a.ActualQty),0) from SupplierDeliveryEntry a
WHERE a.SheetId=@SheetId And a.ItemId=@ItemId AND a.Barcode=@Barcode AND a.BranchId=@BranchId
select @SumReceivingActualQty=ISNULL(SUM(ISNULL(c.ActualQty,0)),0) from ReceivingNote b
                            LEFT JOIN dbo.ReceivingNoteEntry c
                            ON b.Id=c.SheetId AND c.ItemId =@ItemId AND c.Barcode=@Barcode
                            where b.VoucherId=@SheetId AND b.Id <> @Id AND b.BranchId=@BranchId
select ISNULL(@SumPurchaseActualQty,0)-ISNULL(@SumReceivingActualQty,0)";
                }
                else
                {
                    // Same subtraction, against purchase order lines. @BranchId is still bound but
                    // this text does not use it.
                    sql=@"declare @SumPurchaseActualQty numeric(12,3)  
declare @SumReceivingActualQty numeric(12,3)  
set @SumPurchaseActualQty=0   
set @SumReceivingActualQty=0                         
select @SumPurchaseActualQty=ISNULL(Sum(a.ActualQty),0) from PurchaseOrderEntry a
WHERE a.SheetId=@SheetId And a.ItemId=@ItemId AND a.Barcode=@Barcode                      
select @SumReceivingActualQty=ISNULL(SUM(ISNULL(c.ActualQty,0)),0) from ReceivingNote b  
                            LEFT JOIN dbo.ReceivingNoteEntry c  ON b.Id=c.SheetId AND c.ItemId =@ItemId AND c.Barcode=@Barcode
                           where b.VoucherId=@SheetId AND b.Id <>  @Id
select ISNULL(@SumPurchaseActualQty,0)-ISNULL(@SumReceivingActualQty,0)";
                }
            }
           
            // With a null or empty sheetId no SQL text is chosen, and the empty string is passed
            // to GetScalar. These parameters are bound without empty-string substitution.
            SqlParameter[] Params ={
                                  new SqlParameter("@SheetId",sheetId),
                                  new SqlParameter("@Barcode",barcode),
                                  new SqlParameter("@Id",id),
                                  new SqlParameter("@BranchId",branchId),
                                  new SqlParameter("@ItemId",itemId)
                                  };

            return BaseUtil.VarToFloat(Context.GetScalar(sql, Params));
        }


        public double getOrderQty(string SheetId,string ItemId)
        {
            // The open quantity is read from the order line itself as ActualQty minus ReceivedQty,
            // rather than by summing receiving notes as GetOrderQtyByBarcode does.
            string sql = "select ActualQty-ReceivedQty  from PurchaseOrderEntry where SheetId=@SheetId and ItemId=@ItemId ";
            return BaseUtil.VarToFloat(Context.GetScalar(sql,
                new SqlParameter("@SheetId", SheetId ?? ""),
                new SqlParameter("@ItemId", ItemId ?? "")));
        }

        public bool getVoucherUseStatus(string VoucherId)
        {
            string sql = "select COUNT(1) from ReceivingNote where VoucherId = @VoucherId ";
            // Returns true when any receiving note references the voucher; the count is read as a
            // floating-point value.
            if (BaseUtil.VarToFloat(Context.GetScalar(sql, new SqlParameter("@VoucherId", VoucherId ?? ""))) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 获取相关的明细信息
        /// </summary>
        public IDataReader GetTrans(string voucherId, string sheetType)
        {
            string sql = string.Empty;
            // DS returns DeliveryVoucher SheetIds and TB returns TransferOut Ids for the voucher.
            // Any other type leaves sql empty.
            switch (sheetType)
            {
                case "DS":
                    sql = "select SheetId from DeliveryVoucher where VoucherId = @VoucherId";
                    break;
                case "TB":
                    sql = "select Id from TransferOut where VoucherId = @VoucherId";
                    break;
            }
            SqlParameter Param = new SqlParameter("@VoucherId", voucherId);
            return Context.GetRecordReader(sql, Param);
        }

        public int AddPrintCount(string sheetId)
        {
            // Same increment as the other AddPrintCount methods, applied to ReceivingNote.
            string sql = "update ReceivingNote set PrintCount=PrintCount+1 where Id=@Id ";
            return Context.Execute(sql, new SqlParameter("@Id", sheetId ?? ""));
        }

        /// <summary>
        /// 获取上次采购单的单号
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="branchId"></param>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public IDataReader GetLastTimePurChaseSheet(string itemId, string branchId, string supplierId)
        {
            // TOP 1 with ApproveDate descending picks the newest approved line for the item from
            // this supplier at this branch. The conditions on a drop entries that have no header.
            string sql = @" select top 1 a.Id as SheetId,
                                                 c.Name as Supplier,
                                                 b.ActualQty as ActualQty,
                                                 b.ActualPrice as ActualPrice,
                                                 b.SubAmt as SubAmt,
                                                 a.ApproveDate as ApproveDate
                                            from ReceivingNoteEntry b 
                                       left join ReceivingNote a on a.Id = b.SheetId 
                                       left join Supplier c on a.SupplierId = c.Id 
                                           where a.ApproveFlag = '1'
                                             and a.BranchId = @BranchId
                                             and a.SupplierId = @SupplierId 
                                             and b.ItemId = @ItemId 
                                        order by a.ApproveDate desc 
                                       ";
            return Context.GetRecordReader(sql,
                new SqlParameter("@BranchId", branchId ?? ""),
                new SqlParameter("@SupplierId", supplierId ?? ""),
                new SqlParameter("@ItemId", itemId ?? ""));
        }
        /// <summary>
        /// 判断是否已经引用
        /// </summary>
        public IDataReader IsQuoted(string sheetId)
        {
            // Returning counts only when RedState is '0'. PreReturning and ReceivingCostAdjust
            // count on any VoucherId match. SupSettle counts when the settlement header has
            // RedState '0'. Three sources share one caption and UNION removes duplicates, so the
            // reader holds at most two rows, and none when no reference exists.
            string sql = @" select '此单据已经在业务中被引用' as Caption from Returning where Returning.RedState = '0' and VoucherId=@SheetId 
union select '此单据已经在业务中被引用' as Caption from PreReturning where VoucherId=@SheetId 
union select '此单据已经在业务中被引用' as Caption from ReceivingCostAdjust where VoucherId=@SheetId 
union select '此单据正在购销结算' as Caption from SupSettle a left join SupSettleEntry b on a.Id = b.SheetId where a.RedState = '0' and b.VoucherId=@SheetId";

            return Context.GetRecordReader(sql, new SqlParameter("@SheetId", sheetId ?? ""));
        }
        /// <summary>
        /// 是否已经生成财务单据
        /// </summary>
        /// <param name="noteIds"></param>
        public IDataReader GetReceivingNoteInfo(string noteIds)
        {
            IDataReader dr = null;
            try
            {
                string sql = @"SELECT  a.Id ,a.ApproveFlag
                                FROM ReceivingNote a
                                WHERE a.Id IN({0})";

                // For example, "'A', 'B'" becomes A and B after spaces and single quotes are
                // trimmed, so quoted and bare lists both work. A null or empty input gives one id
                // that is an empty string.
                string[] ids = (noteIds ?? "").Split(',').Select(s => s.Trim().Trim('\'')).ToArray();
                // Each id gets its own parameter, and the names fill the IN list, giving
                // IN(@Id0,@Id1).
                SqlParameter[] parameters = ids.Select((s, i) => new SqlParameter("@Id" + i, s)).ToArray();
                sql = string.Format(sql, string.Join(",", parameters.Select(p => p.ParameterName).ToArray()));
                dr = Context.GetRecordReader(sql, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }

        /// <summary>
        /// 是否已经生成财务单据
        /// </summary>
        public IDataReader GetReceivingOrderInfo(string noteIds)
        {
            IDataReader dr = null;
            try
            {
                string sql = @"SELECT  a.Id ,a.ApproveFlag
                                FROM PurchaseOrder a
                                WHERE a.Id IN({0})";

                // Same splitting and binding as GetReceivingNoteInfo, applied to PurchaseOrder
                // ids.
                string[] ids = (noteIds ?? "").Split(',').Select(s => s.Trim().Trim('\'')).ToArray();
                SqlParameter[] parameters = ids.Select((s, i) => new SqlParameter("@Id" + i, s)).ToArray();
                sql = string.Format(sql, string.Join(",", parameters.Select(p => p.ParameterName).ToArray()));
                dr = Context.GetRecordReader(sql, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dr;
        }
    }

}
