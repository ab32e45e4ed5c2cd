/*
 * Lists a supplier's open settlement sheets and answers settlement questions about sheets and
 * suppliers. ListBySupplierId reads two system settings and the operator's SuperGrantFlag. It then
 * builds a UNION ALL of four row sources: ordinary sheets, PM sheets, KJ sheets and opening
 * balances, each filtered by the optional branch list and pay date. ListByAlliedSup builds a
 * narrower query with SqlParameters, and the remaining methods return counts or sums.
 */
using System;
using System.Linq;
using PelmeRa.Model;
using System.Data.SqlClient;
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class SupSheetStatusDao : BaseDao
    {
        /// <summary>
        /// branchId is a semicolon-separated list of branch ids and payDate is a yyyy-MM-dd string.
        /// Either may be null or empty to skip its filter.
        /// </summary>
        public IDataReader ListBySupplierId(string supplierId, string operId, string branchId = null, string payDate = null)
        {
            string supply_UnBusiness_Instead = " select Value from SysSetting where Id='System_Business_Instead' ";
            int data_supply_UnBusiness_Instead = BaseUtil.VarToInt(Context.GetScalar(supply_UnBusiness_Instead));
            string supply_IsSuperManager = " select SuperGrantFlag from Operator where Id=" + Quote(operId) + " ";
            int data_IsSuperManager = BaseUtil.VarToInt(Context.GetScalar(supply_IsSuperManager));
            string deZhongXitongWanCheng_CL = "SELECT Value FROM dbo.SysSetting WHERE Id='Account_Dzwc_Settlement'";
            // When Account_Dzwc_Settlement equals 1, PI, RO and PM sheets are kept only if their
            // source document has ReconciliationFlag '1'.
            int deZhongXitongWanCheng = BaseUtil.VarToInt(Context.GetScalar(deZhongXitongWanCheng_CL));
            string sql = string.Empty;
            // Rows are limited to the operator's branches unless System_Business_Instead is
            // non-zero and the operator's SuperGrantFlag is 1. The first and third query texts
            // differ only in whitespace.
            if (data_supply_UnBusiness_Instead == 0)
            {
                // Sheet_Type ranks each row by id prefix: SY 1, RO 2, SF 3, PI 4, anything else 4.
                // BMemo and OriOperDate come from the source table matching that prefix, and are
                // NULL for prefixes not listed.
                sql = @" select (case LEFT(a.SheetId,2) when 'SY' then 1 when 'RO' then 2 when 'SF' then 3 when 'PI' then 4 else 4 end) as Sheet_Type , 	
	                            a.* 
                                  ,(case LEFT(a.SheetId,2) when 'PI' then b.Memo when 'RO' then c.Memo end) as BMemo,d.Name as BranchName,d.Id as SupSettleEntryBranchId
                                  ,(case LEFT(a.SheetId,2) when 'PI' then b.OperDate when 'RO' then c.OperDate WHEN 'SF' THEN se.OperDate WHEN 'SY' THEN sa.OperDate end) AS OriOperDate
                               from SupSheetStatus a
                               left join ReceivingNote b on a.SheetId=b.Id
                               left join Returning  c on a.SheetId=c.Id
                               LEFT JOIN SupExpenseOrder se ON a.SheetId = se.Id
                               LEFT JOIN SupAdvPayment sa ON a.SheetId = sa.Id
                               left join Branch d on a.BranchId=d.Id
                               inner join Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(operId) + ") OperatorBranch on OperatorBranch.branchid=a.BranchId\r\n                              where a.SupplierId=" + SqlUtil.GetSQLValue(supplierId);
            }
            else if (data_IsSuperManager == 1)
            {
                sql = @" select (case LEFT(a.SheetId,2) when 'SY' then 1 when 'RO' then 2 when 'SF' then 3 when 'PI' then 4 else 4 end) as Sheet_Type , 	
	                                a.*
                                    ,(case LEFT(a.SheetId,2) when 'PI' then b.Memo when 'RO' then c.Memo end) as BMemo,d.Name as BranchName,d.Id as SupSettleEntryBranchId 
                                    ,(case LEFT(a.SheetId,2) when 'PI' then b.OperDate when 'RO' then c.OperDate WHEN 'SF' THEN se.OperDate WHEN 'SY' THEN sa.OperDate end) AS OriOperDate
                               from SupSheetStatus a
                               left join ReceivingNote b on a.SheetId=b.Id
                               left join Returning  c on a.SheetId=c.Id
                               LEFT JOIN SupExpenseOrder se ON a.SheetId = se.Id
                               LEFT JOIN SupAdvPayment sa ON a.SheetId = sa.Id
                               left join Branch d on a.BranchId=d.Id
                              where a.SupplierId=" + SqlUtil.GetSQLValue(supplierId);
            }
            else
            {
                sql = @" select (case LEFT(a.SheetId,2) when 'SY' then 1 when 'RO' then 2 when 'SF' then 3 when 'PI' then 4 else 4 end) as Sheet_Type , 	
	                                a.* 
                                    ,(case LEFT(a.SheetId,2) when 'PI' then b.Memo when 'RO' then c.Memo end) as BMemo,d.Name as BranchName,d.Id as SupSettleEntryBranchId
                                    ,(case LEFT(a.SheetId,2) when 'PI' then b.OperDate when 'RO' then c.OperDate WHEN 'SF' THEN se.OperDate WHEN 'SY' THEN sa.OperDate end) AS OriOperDate
                               from SupSheetStatus a
                               left join ReceivingNote b on a.SheetId=b.Id
                               left join  Returning  c on a.SheetId=c.Id
                                LEFT JOIN SupExpenseOrder se ON a.SheetId = se.Id
                               LEFT JOIN SupAdvPayment sa ON a.SheetId = sa.Id
                               left join Branch d on a.BranchId=d.Id
                               inner join Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(operId) + ") OperatorBranch on OperatorBranch.branchid=a.BranchId\r\n                              where a.SupplierId=" + SqlUtil.GetSQLValue(supplierId);
            }
            if (deZhongXitongWanCheng == 1)
            {
                sql += " AND (LEFT(a.SheetId,2) NOT IN ('PI','RO','PM') OR (LEFT(a.SheetId,2) = 'PI' AND b.ReconciliationFlag = '1') OR (LEFT(a.SheetId,2) = 'RO' AND c.ReconciliationFlag = '1')) ";
            }
            // For example, "01;02;" splits into 01 and 02 with empty pieces dropped, and
            // SqlUtil.AndIn appends the restriction on a.BranchId.
            if (!string.IsNullOrEmpty(branchId)) { SqlUtil.AndIn(ref sql, "a.BranchId", branchId.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)); }
            // Style 120 turns OperDate into yyyy-mm-dd text. The test is therefore a string
            // comparison that includes the whole pay-date day, and payDate must use that same
            // form.
            if (!string.IsNullOrEmpty(payDate)) { sql += " AND convert(char(10),a.OperDate,120) <=" + SqlUtil.GetSQLValue(payDate); }
            // Keeps PayStatus '0' and '1' and skips sheets whose receiving note or return has a
            // non-zero RedState. PM and KJ sheets are left to the blocks below.
            sql += @" and a.PayStatus in('0','1')  and ISNULL(b.RedState,0)=0 and ISNULL(c.RedState,0)=0 and a.sheetType<>'PM' and a.sheetType <> 'KJ' ";
            // Each UNION ALL block must return the same number of columns, in the same order, as
            // a.* plus the four extra columns above. Its '' Sheet_Type is converted to int 0 by
            // SQL Server, so these rows sort ahead of type 1.
            sql += @" union all 
                    select '' as Sheet_Type , 	
	                                a.*
                                    , b.Memo  as BMemo,d.Name as BranchName,d.Id as SupSettleEntryBranchId ,b.OperDate as OriOperDate
                               from SupSheetStatus a
                               left join PromotionMargin b on a.SheetId=b.Id
                               left join Branch d on a.BranchId=d.Id
                              where  a.sheetType='PM' and a.PayStatus in('0','1') and a.SupplierId=" + SqlUtil.GetSQLValue(supplierId);
            if (deZhongXitongWanCheng == 1)
            {
                sql += @" and b.ReconciliationFlag = '1'";
            }
            if (!string.IsNullOrEmpty(branchId)) { SqlUtil.AndIn(ref sql, "a.BranchId", branchId.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)); }
            if (!string.IsNullOrEmpty(payDate)) { sql += " AND convert(char(10),a.OperDate,120) <=" + SqlUtil.GetSQLValue(payDate); }
            // Applies the same operator-branch rule as the first block, written as an IN subquery
            // because this block has no join to the branch function.
            if (data_supply_UnBusiness_Instead == 0 || data_IsSuperManager != 1) { sql += " and a.BranchId in (select branchid from Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(operId) + ")) "; }
            sql += @"union all 
                    select '' as Sheet_Type , 	
	                                a.*
                                    , b.Memo  as BMemo,d.Name as BranchName,d.Id as SupSettleEntryBranchId  ,b.OperDate as OriOperDate
                               from SupSheetStatus a
                               left join dbo.ReceivingCostAdjust b on a.SheetId=b.Id
                               left join Branch d on a.BranchId=d.Id
                              where  a.sheetType='KJ' and a.PayStatus in('0','1') and a.SupplierId=" + SqlUtil.GetSQLValue(supplierId);
            if (!string.IsNullOrEmpty(branchId)) { SqlUtil.AndIn(ref sql, "a.BranchId", branchId.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)); }
            if (!string.IsNullOrEmpty(payDate)) { sql += " AND convert(char(10),a.OperDate,120) <=" + SqlUtil.GetSQLValue(payDate); }
            if (data_supply_UnBusiness_Instead == 0 || data_IsSuperManager != 1) { sql += " and a.BranchId in (select branchid from Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(operId) + ")) "; }

            // Opening balances line up their literal columns by position with a.* of the blocks
            // above, so any column change in SupSheetStatus must be mirrored here. AccountType '1'
            // keeps SheetAmt as CreditAmt with RPFlag '1'; AccountType '0' negates it with RPFlag
            // '-1', so SheetAmt 500 gives -500. This block has no operator-branch or pay-date
            // filter.
            sql += @"      union all
select '' as Sheet_Type,'' as SheetId,'期初账款' as SheetType,a.BranchId as BranchId,BeginDate as OperDate,
" + SqlUtil.GetSQLValue(supplierId) + @" as SupplierId, case when AccountType = '1' then '1' when AccountType = '0' then '-1' else '' end  as RPFlag,case when AccountType = '1' then SheetAmt when AccountType = '0' then -SheetAmt else '' end as CreditAmt,PaidAmt,Status as PayStatus,null as PayDate,null as LastPayDate,
'' as SalesMan,Memo,'' as ApproveDate,'1' as ReconciliationFlag,'' as OperId,'' BMemo,b.Name as BranchName,a.BranchId as SupSettleEntryBranchId ,null as OriOperDate
from BeginAccountSettings a left join Branch b on a.BranchId=b.Id where a.Id =" + SqlUtil.GetSQLValue(supplierId) + @" and a.AccountFlag = '0'
and a.Status in('0','1') ";
            if (!string.IsNullOrEmpty(branchId)) { SqlUtil.AndIn(ref sql, "a.BranchId", branchId.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)); }
            // The ORDER BY applies to the whole union, sorting by Sheet_Type and then by each
            // block's OperDate column.
            sql += " order by Sheet_Type ,a.OperDate ";
            return Context.GetRecordReader(sql);

        }

        public virtual bool IsExistsSettled(string voucherId)
        {
            // Returns true when any SupSheetStatusEntry row for the sheet has a PayStatus other
            // than '0'. An unknown sheet counts 0 and gives false.
            string sql = string.Format("SELECT COUNT(1) FROM dbo.SupSheetStatusEntry WHERE SheetId={0} and PayStatus <> '0'", SqlUtil.GetSQLValue(voucherId));
            return BaseUtil.VarToInt(Context.GetScalar(sql)) > 0;
        }

        public virtual bool IsExistsSettledSale(string voucherId)
        {
            // Returns true when any ConsignSupSettleSale row references the voucher.
            string sql = string.Format("SELECT COUNT(1) FROM dbo.ConsignSupSettleSale WHERE VoucherId={0} ", SqlUtil.GetSQLValue(voucherId));
            return BaseUtil.VarToInt(Context.GetScalar(sql)) > 0;
        }

        /// <summary>
        /// Returns only SY sheets with PayStatus '0'. Unlike ListBySupplierId, the operator-branch
        /// restriction applies only when System_Business_Instead is 0 and SuperGrantFlag is 0, so a
        /// non-zero setting alone lifts it.
        /// </summary>
        public IDataReader ListByAlliedSup(string supplierId, string operId, string branchId = null, string payDate = null)
        {
            string sqlBusinessIns = " select Value from SysSetting where Id='System_Business_Instead' ";
            int business_Instead = BaseUtil.VarToInt(Context.GetScalar(sqlBusinessIns));

            string sqlSuper = " select SuperGrantFlag from Operator where Id = @Id ";
            int isCzy = BaseUtil.VarToInt(Context.GetScalar(sqlSuper, new SqlParameter("@Id", operId)));


            string sql = @" select a.*,b.Name as BranchName from SupSheetStatus a
                            inner join Branch b on a.BranchId=b.Id 
                            where SheetType = 'SY' and PayStatus = '0' and SupplierId = @SupplierId";

            if (!string.IsNullOrEmpty(branchId)) { SqlUtil.AndIn(ref sql, "a.BranchId", branchId.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)); }
            if (!string.IsNullOrEmpty(payDate)) { sql += " AND convert(char(10),a.OperDate,120) <= @PayDate"; }
            if (business_Instead == 0 && isCzy == 0)
            {
                sql += @" and a.BranchId in (select branchid from Sys_Fn_Select_OperatorBranch(@OperId))";
            }
            // All three parameters are always supplied, even when the SQL does not reference
            // @PayDate or @OperId. A null payDate is sent as DBNull.
            SqlParameter[] para = new SqlParameter[3]{
                new SqlParameter("@SupplierId", supplierId),
                new SqlParameter("@PayDate", (object)payDate ?? DBNull.Value),
                new SqlParameter("@OperId", operId)};
            return Context.GetRecordReader(sql, para);
        }

        public IDataReader GetSupplierPrePaidAmt(string supplierId)
        {
            // Sums |SheetAmt| - |PaidAmt| over the supplier's SY sheets whose PayStatus is not
            // '2'. For example, SheetAmt -300 and PaidAmt 100 give 200. With no such sheets, the
            // single row holds NULL.
            string sql = string.Format(@"select SUM(abs(SheetAmt) - abs(PaidAmt)) PrePaidAmt from SupSheetStatus where SupplierId = {0} and SheetType = 'SY' and PayStatus <> '2' ", Quote(supplierId));
            return Context.GetRecordReader(sql, null);
        }

        /// <summary>
        /// Doubles each single quote and wraps the value in quotes. A null value becomes ''.
        /// </summary>
        private static string Quote(object value)
        {
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }
    }
}
