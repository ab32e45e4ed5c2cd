/*
 * Serves enquiry sheets with a stock-ceiling check, a branch's open approved amount, and stock
 * lookups. It also lists the branches a distribution center serves, the delivery sheets made from
 * given enquiries, and enquiry lines for generating sheets or summarising deliveries.
 * DeliveryVoucher links a delivery sheet (SheetId) to its source enquiry (VoucherId), and an
 * enquiry found there counts as already delivered. Both line queries embed DirectFlagExpr, which
 * relies on the aliases e and a.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Delivery
{
    /// <summary>
    /// 要货单: 库存、授信与配送汇总所用的查询
    /// </summary>
    public partial class EnquiryRequestDao : BaseDao
    {
        /// <summary>
        /// 机构库存是否已达库存指标上限(上限大于 0 时)
        /// </summary>
        public bool IsOverStockMaxQty(string branchId, string itemId)
        {
            // Because of the inner join, a missing Stock or StockTarget row gives false. A MaxQty
            // of 0 or less never triggers the ceiling.
            string sql = @"select count(1) from Stock s
                             join StockTarget t on t.BranchId = s.BranchId and t.ItemId = s.ItemId
                            where s.BranchId = @BranchId and s.ItemId = @ItemId and t.MaxQty > 0 and s.StockQty >= t.MaxQty";
            return BaseUtil.VarToInt(Context.GetScalar(sql, new SqlParameter("@BranchId", branchId ?? ""), new SqlParameter("@ItemId", itemId ?? ""))) > 0;
        }

        /// <summary>
        /// 机构已审核、仍生效且尚未配送的要货金额
        /// </summary>
        public double GetSumOpenAmount(string branchId)
        {
            // The "is not null" filter keeps a null VoucherId from making "not in" match nothing.
            string sql = @"select sum(Amount) from EnquiryRequest
                            where BranchId = @BranchId and ApproveFlag = '1' and EffectFlag = '1'
                              and Id not in (select VoucherId from DeliveryVoucher where VoucherId is not null)";
            return BaseUtil.VarToFloat(Context.GetScalar(sql, new SqlParameter("@BranchId", branchId ?? "")));
        }

        public string GetStockQty(string branchId, string itemId)
        {
            return BaseUtil.VarToStr(Context.GetScalar("select StockQty from Stock where BranchId = @BranchId and ItemId = @ItemId",
                new SqlParameter("@BranchId", branchId ?? ""), new SqlParameter("@ItemId", itemId ?? "")));
        }

        /// <summary>
        /// 由配送中心配送的机构(Id, Name)
        /// </summary>
        public IDataReader GetBranchByDCBranchId(string dcBranchId)
        {
            return Context.GetRecordReader("select Id, Name from Branch where DeliveryBranchId = @DCBranchId order by Id",
                new SqlParameter("@DCBranchId", dcBranchId ?? ""));
        }

        /// <summary>
        /// 已由这些要货单生成的配送单号(Id)
        /// </summary>
        public IDataReader GetDeliveryVouchers(string sheetIds)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            // Distinct returns each delivery sheet once, even when it came from several of the
            // listed enquiries.
            string sql = "select distinct SheetId as Id from DeliveryVoucher where VoucherId in (" + SqlInList.Build(sheetIds, "S", ps) + ")";
            return Context.GetRecordReader(sql, ps.ToArray());
        }

        // 要货门店的此商品是否为供应商直调(直送)商品
        const string DirectFlagExpr = @"case when exists (select 1 from DeliveryItemBranch db join DeliveryItem di on di.SupplierId = db.SupplierId
                                               where db.Dtype = 'ZC' and di.Dtype = 'ZC' and di.ItemId = e.ItemId and db.BranchId = a.BranchId)
                                        then '1' else '0' end";

        /// <summary>
        /// 要货单明细(生成配送单与采购单用)
        /// </summary>
        public IDataReader GetDeliveryEnquiryItems(string sheetIds)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            // DirectFlag is '1' when a DeliveryItemBranch row for the requesting branch and a
            // DeliveryItem row for the item share a supplier and both have Dtype 'ZC'. A null
            // ItemStatus reads as '0'.
            string sql = @"select a.Id, a.BranchId, e.ItemId, e.Memo, i.SupplierId, isnull(i.ItemStatus, '0') ItemStatus, " + DirectFlagExpr + @" DirectFlag
                             from EnquiryRequestEntry e
                             join EnquiryRequest a on a.Id = e.SheetId
                        left join Item i on i.Id = e.ItemId
                            where a.Id in (" + SqlInList.Build(sheetIds, "S", ps) + ")";
            return Context.GetRecordReader(sql, ps.ToArray());
        }

        /// <summary>
        /// 配送汇总: 配送中心下各要货机构已审核、生效的要货明细与配送中心库存
        /// </summary>
        public IDataReader GetEnquiryItems(string branchIds, string dcBranchId, string beginDate, string endDate,
            string deliveryDate, bool byDeliveryDate, string itemClsIds, bool withDelivered, string operId)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            // StockQty is the distribution center's stock, joined on DCBranchId, not the
            // requesting branch's stock. An unknown operator gives CostPriceFlag 0. Rows are
            // limited to the listed branches and also to those returned by
            // Sys_Fn_Select_OperatorBranch for the operator. The upper bound is the day after the
            // end date, so the whole end day is included.
            string sql = @"select a.Id, a.BranchId, br.Name BranchName, e.ItemId, i.Name ItemName, u.Name UnitName, i.Size,
                                  i.ItemClsId ClsId, c.Name ClsName, s.Name SupplierName, isnull(st.StockQty, 0) StockQty,
                                  i.DeliveryUnitFactor, i.PurchaseUnitFactor, i.Barcode, i.RetailPrice, du.Name DeliveryUnitName,
                                  i.PurchasePrice, isnull(op.HideCostPriceFlag, 0) CostPriceFlag, e.EnquiryQty, " + DirectFlagExpr + @" DirectFlag
                             from EnquiryRequestEntry e
                             join EnquiryRequest a on a.Id = e.SheetId
                        left join Branch br on br.Id = a.BranchId
                        left join Item i on i.Id = e.ItemId
                        left join Unit u on u.Id = i.UnitId
                        left join Unit du on du.Id = i.DeliveryUnit
                        left join ItemCls c on c.Id = i.ItemClsId
                        left join Supplier s on s.Id = i.SupplierId
                        left join Stock st on st.BranchId = a.DCBranchId and st.ItemId = e.ItemId
                        left join Operator op on op.Id = @OperId
                            where a.ApproveFlag = '1' and a.EffectFlag = '1' and a.DCBranchId = @DCBranchId
                              and a.BranchId in (" + SqlInList.Build(branchIds, "B", ps) + @")
                              and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch(@OperId))
                              and a.OperDate >= @BeginDate and a.OperDate < dateadd(day, 1, @EndDate)";
            // Named parameters can be added after the SQL text is built. @OperId is added once
            // even though the query uses it twice.
            ps.Add(new SqlParameter("@DCBranchId", dcBranchId ?? ""));
            ps.Add(new SqlParameter("@OperId", operId ?? ""));
            ps.Add(new SqlParameter("@BeginDate", BaseUtil.VarToDate(beginDate)));
            ps.Add(new SqlParameter("@EndDate", BaseUtil.VarToDate(endDate)));
            if (byDeliveryDate)
            {
                // Style 120 puts "yyyy-MM-dd" in its first 10 characters, matching the parameter's
                // format, so only the date part of DeliveryDate is compared.
                sql += " and convert(varchar(10), a.DeliveryDate, 120) = @DeliveryDate";
                ps.Add(new SqlParameter("@DeliveryDate", BaseUtil.VarToDate(deliveryDate).ToString("yyyy-MM-dd")));
            }
            if (!withDelivered)
            {
                // Drops enquiries that already have a delivery sheet. The null filter keeps "not
                // in" from matching nothing.
                sql += " and a.Id not in (select VoucherId from DeliveryVoucher where VoucherId is not null)";
            }
            List<string> cls = new List<string>();
            // Class ids are split on ';' or ',' and matched by prefix. For example, "01;0203"
            // gives (i.ItemClsId like @C0 + '%' or i.ItemClsId like @C1 + '%'), so 01 also matches
            // 0105. Blank pieces add nothing, and when none are left no class filter applies.
            foreach (string id in (itemClsIds ?? "").Split(';', ','))
            {
                if (id.Trim().Length > 0)
                {
                    string name = "@C" + cls.Count;
                    cls.Add("i.ItemClsId like " + name + " + '%'");
                    ps.Add(new SqlParameter(name, id.Trim()));
                }
            }
            if (cls.Count > 0)
            {
                sql += " and (" + string.Join(" or ", cls) + ")";
            }
            // The sort keeps each branch's lines together, in item order.
            sql += " order by a.BranchId, e.ItemId";
            return Context.GetRecordReader(sql, ps.ToArray());
        }
    }
}
