/*
 * Runs SQL against the sale database and purges old transferred records. Search and RunSql execute
 * caller-built SQL without parameters. SubmitTran and RollTran expose the sale transaction's
 * commit and rollback as static calls. DeleteHistoryData deletes rows older than ninety days in
 * one transaction, then compacts the database file.
 */
using VelleVel;
using JalnoVo;
using System;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;

namespace MiraRen
{
    /// <summary>
    /// POS销售数据DAO层处理
    /// </summary>
    public class SaleSQLDAO : SQLiteHelper
    {
        public SaleSQLDAO()
        {
            CreateConnectionString_Sale();
        }

        public static void SubmitTran()
        {
            CommitTransaction_Sale();
        }
        public static void RollTran()
        {
            RollbackTransaction_Sale();
        }

        public DataTable Search(string sql)
        {
            return ExecuteDataTable_Sale(sql, null);
        }

        public bool RunSql(string sql)
        {
            // True only when at least one row was affected, so a statement that matches no rows
            // returns false.
            return ExecuteNonQuery_Sale(sql, null) > 0;
        }

        public bool DeleteHistoryData()
        {
            bool isSuccess = true;
            try
            {
                //首先删除系统缓存数据超过指定时间的
                string strsql1 = " delete from VipSettle where OperDate < date('now','-90 day'); ";
                // date('now','-90 day') gives the date ninety days before the current UTC date as
                // text, and every delete here compares against that cutoff.
                string strsql2 = " delete from PayAndCheckAccountFlow where TransFlag = '1' and PayOperDate  < date('now','-90 day'); ";
                // Child rows are deleted first, by looking up their SheetId in Retail rows that
                // still exist. If strsql8 ran earlier, these subqueries would match nothing and
                // the children would remain. VipRechargeEntry is deleted before VipRecharge for
                // the same reason. Only TransFlag '1' rows are removed, except in VipSettle, which
                // is purged by date alone.
                string strsql3 = " delete from ZFBRetailEntry where SheetId in (select Id from Retail where TransFlag='1' and OperDate < date('now','-90 day')); ";
                string strsql4 = " delete from RetailCustomer where SheetId in (select Id from Retail where TransFlag='1' and OperDate < date('now','-90 day')); ";
                string strsql5 = " delete from VipCashFlow where (TransFlag='1' and OperDate < date('now','-90 day')) or RechargeSchemeId in (select Id from Retail where TransFlag='1' and OperDate < date('now','-90 day'));";
                string strsql6 = " delete from RetailPay where SheetId in (select Id from Retail where TransFlag='1' and OperDate < date('now','-90 day'));";
                string strsql7 = " delete from RetailEntry where SheetId in (select Id from Retail where TransFlag='1' and OperDate < date('now','-90 day'));";
                string strsql8 = " delete from Retail where TransFlag = '1' and OperDate < date('now','-90 day');";
                string strsql9 = " delete from VipRechargeEntry where SheetId in (select Id from VipRecharge where TransFlag = '1' and OperDate < date('now','-90 day'));";
                string strsql10 = " delete from VipRecharge where TransFlag = '1' and OperDate < date('now','-90 day');";

                // All ten deletes use this one transaction. Any exception skips the commit and
                // reaches the catch, which calls the sale rollback.
                SQLiteTransaction sqlTransaction = SQLiteHelper.GetTransaction_Sale();
                SQLiteHelper.ExecuteNonQuery_Sale(strsql1, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql2, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql3, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql4, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql5, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql6, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql7, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql8, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql9, sqlTransaction, null);
                SQLiteHelper.ExecuteNonQuery_Sale(strsql10, sqlTransaction, null);
                CommitTransaction_Sale();

                // VACUUM runs only after the commit because SQLite refuses to vacuum inside an
                // open transaction. It rebuilds the file to reclaim the space freed by the
                // deletes.
                string strsqlVacuum = "VACUUM;";
                ExecuteDataTable_Sale(strsqlVacuum, null);
            }
            catch (Exception)
            {
                // Any exception, whether from a delete or from VACUUM, makes the method return
                // false instead of throwing.
                RollbackTransaction_Sale();
                isSuccess = false;
            }
            return isSuccess;
        }
    }
}
