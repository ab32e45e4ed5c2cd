/*
 * Queries for delivery sheets: print counting, quantities on the source enquiry, and whether later
 * sheets reference a delivery. It also finds which deliveries a delivery way can still load, their
 * lines, and the operator's branches. List inputs go through SqlInList, so the ids reach SQL as
 * parameters.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Delivery
{
    /// <summary>
    /// 配送单(Delivery)
    /// </summary>
    public partial class DeliveryMasterDao : BaseDao
    {
        public int AddPrintCount(string sheetId)
        {
            // A null PrintCount counts as 0, so the first print sets it to 1.
            return Context.Execute("update Delivery set PrintCount = isnull(PrintCount,0) + 1 where Id = @Id",
                new SqlParameter("@Id", sheetId ?? ""));
        }

        /// <summary>
        /// 来源要货单上商品的确认数量
        /// </summary>
        public double GetEnquiryQty(string voucherId, string itemId)
        {
            // All lines of the item on that enquiry sheet are summed.
            return BaseUtil.VarToFloat(Context.GetScalar(
                "select sum(ActualQty) from EnquiryRequestEntry where SheetId = @SheetId and ItemId = @ItemId",
                new SqlParameter("@SheetId", voucherId ?? ""), new SqlParameter("@ItemId", itemId ?? "")));
        }

        /// <summary>
        /// 引用此配送单的后续单据(Caption 为说明)
        /// </summary>
        public IDataReader IsQuoted(string sheetId)
        {
            // An empty reader means the delivery is not referenced. The union keeps each caption
            // at most once, even when several sheets match.
            string sql = @"select '此单据已经在业务中被引用' as Caption from DeliveryReceiving where VoucherId = @SheetId
                     union select '此单据已装车' as Caption from LoadingSingleEntry where VoucherId = @SheetId";
            return Context.GetRecordReader(sql, new SqlParameter("@SheetId", sheetId ?? ""));
        }

        /// <summary>
        /// 线路所经机构的已审核、未红冲且未装车的配送单号
        /// </summary>
        public IDataReader GetDeliveryIdsByWayId(string wayId)
        {
            // A null RedState counts as not reversed. The "VoucherId is not null" filter matters
            // because a null from the subquery would make "not in" match no row, leaving the list
            // empty.
            string sql = @"select a.Id from Delivery a
                            where a.ApproveFlag = '1' and isnull(a.RedState,'0') = '0'
                              and a.BranchId in (select BranchId from DeliveryWayEntry where Id = @WayId)
                              and a.Id not in (select VoucherId from LoadingSingleEntry where VoucherId is not null)
                            order by a.Id";
            return Context.GetRecordReader(sql, new SqlParameter("@WayId", wayId ?? ""));
        }

        /// <summary>
        /// 配送单明细(装车引用): 机构、商品、单位与实配数量
        /// </summary>
        public IDataReader GetDeliveryEntrysIds(string idList)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            // The left joins keep lines whose branch, item or unit record is missing. An empty
            // idList becomes "in (null)" and returns no rows.
            string sql = @"select a.BranchId, br.Name BranchName, e.ItemId, b.Barcode, b.Name ItemName,
                                  e.UnitId, u.Name UnitName, b.Size, e.SheetId VoucherId, e.ActualQty
                             from DeliveryEntry e
                             join Delivery a on a.Id = e.SheetId
                        left join Branch br on br.Id = a.BranchId
                        left join Item b on b.Id = e.ItemId
                        left join Unit u on u.Id = e.UnitId
                            where e.SheetId in (" + SqlInList.Build(idList, "Id", ps) + @")
                            order by e.SheetId, e.Sequence";
            return Context.GetRecordReader(sql, ps.ToArray());
        }

        /// <summary>
        /// 操作员有配送权限的机构
        /// </summary>
        public IDataReader GetUserBranch(string operId)
        {
            // Branch ids come back under the column name Id.
            return Context.GetRecordReader("select BranchId as Id from BaseOperatorBranch where OperId = @OperId",
                new SqlParameter("@OperId", operId ?? ""));
        }
    }
}
