/*
 * Reads allied-supplier account data: ListBySupplierId totals open account rows per day up to a
 * date, and GetLastPayDate returns the latest approved settlement date. Values are placed into the
 * SQL text through SqlUtil.GetSQLValue.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// SupplierAccount数据访问对象
    /// </summary>
    public class AlliedSupSettleDao : BaseDao
    {
        /// <summary>
        /// 根据供应商获取到其账款数据
        /// </summary>
        /// <param name="supplierId">供应商编号</param>
        /// <param name="settleDate">查询时间</param>
        /// <returns></returns>
        public DataTable ListBySupplierId(string supplierId, string settleDate, string operId)
        {
            string strSql = string.Empty;
            // Style 120 cut to ten characters gives yyyy-MM-dd, and settleDate is reformatted the
            // same way, so the string comparison follows calendar order. Rows with PayStatus 0 or
            // 1 are summed per day, newest day first, and ISNULL counts missing amounts as zero.
            strSql = string.Format(@"SELECT SupplierId,CONVERT(VARCHAR(10),OperDate,120) OperDate,SUM(ISNULL(POSQty,0)) POSQty
                ,SUM(ISNULL(POSAmt,0)) POSAmt,SUM(ISNULL(SalesQty,0)) SalesQty,SUM(ISNULL(SalesAmt,0)) SalesAmt
                ,SUM(ISNULL(PoolAmt,0)) PoolAmt,SUM(ISNULL(SheetAmt,0)) SheetAmt,SUM(ISNULL(PaidAmt,0)) PaidAmt 
                FROM dbo.AlliedSupplierAccount 
                WHERE SupplierId = {0} AND CONVERT(VARCHAR(10),OperDate,120) <= {1} AND PayStatus IN ('0','1')
                GROUP BY SupplierId,CONVERT(VARCHAR(10),OperDate,120)
                ORDER BY CONVERT(VARCHAR(10),OperDate,120) DESC", SqlUtil.GetSQLValue(supplierId), SqlUtil.GetSQLValue(BaseUtil.VarToDate(settleDate).ToString("yyyy-MM-dd")));
            return DbUtil.ConvertTable(Context.GetRecordReader(strSql));
        }

        public DateTime GetLastPayDate(string supplierId)
        {
            string sql = string.Format(@"SELECT TOP 1 SettleDate FROM dbo.AlliedSupSettle 
	                        WHERE SupplierId = {0} AND ApproveFlag = '1' 
	                        ORDER BY SettleDate DESC", SqlUtil.GetSQLValue(supplierId));
            // TOP 1 with descending SettleDate picks the newest approved row, and
            // BaseUtil.VarToDate converts the scalar.
            return BaseUtil.VarToDate(Context.GetScalar(sql));
        }

    }
}
