/*
 * Reads single values for supplier settlement work: the settle date of the latest approved
 * ordinary or consignment settlement, a sheet amount from caller-given SQL, and the next flow id
 * of a table. Every value comes back through Context.GetScalar and is converted by a BaseUtil
 * function, so an empty result becomes that converter's value for null.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// 供应商结算单(经销、代销)数据持久化
    /// </summary>
    public partial class SupSettleDao : BaseDao
    {
        /// <summary>
        /// 供应商最近一次已审核结算单的结算日期；没有时为 DateTime.MinValue
        /// </summary>
        public DateTime GetLastPayDate(string supplierId)
        {
            string sql = @"SELECT TOP 1 SettleDate FROM dbo.SupSettle
                            WHERE SupplierId = @SupplierId AND ApproveFlag = '1'
                            ORDER BY SettleDate DESC";
            // A null supplier id is bound as '' rather than DBNull, so the comparison is with an
            // empty string.
            return BaseUtil.VarToDate(Context.GetScalar(sql, new SqlParameter("@SupplierId", supplierId ?? string.Empty)));
        }

        /// <summary>
        /// 代销供应商最近一次已审核结算单的结算日期(beforeDate 非空时只看早于它的；branchFlag/branchId 非空时只看同机构范围的)
        /// </summary>
        public DateTime GetConsignLastPayDate(string supplierId, string beforeDate, string branchFlag, string branchId)
        {
            // Each optional filter below adds one clause and its matching parameter, so the SQL
            // text and the parameter list stay in step; ORDER BY is appended only after all
            // filters.
            List<SqlParameter> ps = new List<SqlParameter> { new SqlParameter("@SupplierId", supplierId ?? string.Empty) };
            string sql = @"SELECT TOP 1 SettleDate FROM dbo.ConsignSupSettle
                            WHERE SupplierId = @SupplierId AND ApproveFlag = '1'";
            if (!string.IsNullOrEmpty(beforeDate))
            {
                sql += " AND SettleDate < @BeforeDate";
                // beforeDate is converted to a DateTime before binding, so SettleDate is compared
                // as a date, not as text.
                ps.Add(new SqlParameter("@BeforeDate", BaseUtil.VarToDate(beforeDate)));
            }
            if (!string.IsNullOrEmpty(branchFlag))
            {
                sql += " AND BranchFlag = @BranchFlag";
                ps.Add(new SqlParameter("@BranchFlag", branchFlag));
            }
            if (!string.IsNullOrEmpty(branchId))
            {
                sql += " AND BranchId = @BranchId";
                ps.Add(new SqlParameter("@BranchId", branchId));
            }
            sql += " ORDER BY SettleDate DESC";
            return BaseUtil.VarToDate(Context.GetScalar(sql, ps.ToArray()));
        }

        /// <summary>
        /// 单据金额：表名与取数式由调用方给定(常量)，单据号为参数
        /// </summary>
        public double GetSheetAmt(string amountSql, string sheetId)
        {
            // amountSql must use @SheetId, the only parameter bound here.
            return BaseUtil.VarToFloat(Context.GetScalar(amountSql, new SqlParameter("@SheetId", sheetId ?? string.Empty)));
        }

        /// <summary>
        /// 表中最大流水号加一，即新明细的起始流水号(没有记录为 1)；table 为调用方给定的表名常量
        /// </summary>
        public int GetMaxFlowId(string table)
        {
            // ISNULL(...,0)+1 makes an empty table give 1; a table whose largest FlowId is 41
            // gives 42. The table name is appended as given after "dbo.".
            return BaseUtil.VarToInt(Context.GetScalar("SELECT ISNULL(MAX(FlowId),0)+1 FROM dbo." + table));
        }
    }
}
