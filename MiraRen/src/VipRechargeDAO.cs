/*
 * Stores and reads member recharges in the sale database. VipCardDepositAndCreateData writes a
 * recharge header, its payment entries and, optionally, a cash-flow row in one transaction.
 * GetRechargeByFlag fetches the newest recharge with a given transfer flag, and
 * SearchRechargeEntryById loads a sheet's entries. UpdateTranFlag sets the flag to '1', which
 * takes the row out of GetRechargeByFlag's default query.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;
using System.Collections.Generic;

namespace MiraRen
{
    public class VipRechargeDAO : SQLiteHelper
    {
        public VipRechargeDAO()
        {
            SQLiteHelper.CreateConnectionString_Sale();
        }

        /// <summary>
        /// Returns at most one row: the recharge with the given transflag and the latest operdate,
        /// or an empty table when none match. With the default '0' it finds the newest recharge
        /// whose flag is still '0'.
        /// </summary>
        public DataTable GetRechargeByFlag(string transflag = "0")
        {
            DataTable dt = new DataTable();
            string strSql = @"SELECT  * FROM viprecharge A
                                                       WHERE A.transflag=@transflag ORDER BY operdate desc  limit 1 ";

            List<SQLiteParameter> paraList = new List<SQLiteParameter>();
            paraList.Add(new SQLiteParameter("@transflag", transflag));

            dt = ExecuteDataTable_Sale(strSql, paraList.ToArray());

            return dt;
        }


        /// <summary>
        /// Returns all VipRechargeEntry rows whose sheetid equals Id, in no guaranteed order. These
        /// are the rows VipCardDepositAndCreateData inserts using each entry's SheetId.
        /// </summary>
        public DataTable SearchRechargeEntryById(string Id)
        {
            DataTable dt = new DataTable();
            string strSql = @"SELECT * FROM VipRechargeEntry 
                                                               where sheetid=@Id ";

            List<SQLiteParameter> paraList = new List<SQLiteParameter>();
            paraList.Add(new SQLiteParameter("@Id", Id));

            dt = ExecuteDataTable_Sale(strSql, paraList.ToArray());
            return dt;
        }
        /// <summary>
        /// 修改从线上充值过来的数据
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public int UpdateTranFlag(string Id)
        {
            // Returns the number of rows updated, which is 0 when no recharge has this Id.
            int result = 0;
            string strSql = @"UPDATE viprecharge
                                                            SET transflag='1'        
                                                            WHERE Id=@Id ";

            List<SQLiteParameter> paraList = new List<SQLiteParameter>();
            paraList.Add(new SQLiteParameter("@Id", Id));

            result = ExecuteNonQuery_Sale(strSql, paraList.ToArray());
            return result;
        }


        /// <summary>
        /// vip充值保存
        /// </summary>
        /// <param name="vipRecharge"></param>
        /// <param name="vipDeposit"></param>
        /// <param name="rechargeSchemeList"></param>
        /// <returns></returns>
        public bool VipCardDepositAndCreateData(VipRecharge vipRecharge, VipDepositInfo vipDeposit, List<RechargeSchemeManage> rechargeSchemeList)
        {
            bool isSuccess = false;

            // The transaction is obtained before the try block, so the cash-flow, header and entry
            // inserts all run inside it. Any failure reaches the catch, which calls the sale
            // rollback.
            SQLiteTransaction myTrans = SQLiteHelper.GetTransaction_Sale();
            try
            {
                // A null vipDeposit skips the cash-flow row; the header and entries are still
                // written.
                if (vipDeposit != null)
                {
                    //插入充值现金流水
                    string insertcashflowSql = @"insert into VipCashFlow (VipId,AcqtualAmt,PresentAmt,PayAmt,BalanceAmt,Type,OperId,OperDate,BranchId,Memo,RechargeSchemeId,OnlineSheetId,TransFlag,SalesMan,DutyTime,VipRechargeId) values(@VipId,@AcqtualAmt,@PresentAmt,@PayAmt,@BalanceAmt,@Type,@OperId,@OperDate,@BranchId,@Memo,@RechargeSchemeId,@OnlineSheetId,@TransFlag,@SalesMan,@DutyTime,@VipRechargeId)";
                    List<SQLiteParameter> paraInsertCashflowList = new List<SQLiteParameter>();

                    paraInsertCashflowList.Add(new SQLiteParameter("@VipId", vipDeposit.VipId));
                    paraInsertCashflowList.Add(new SQLiteParameter("@AcqtualAmt", vipDeposit.ActualAmt));
                    paraInsertCashflowList.Add(new SQLiteParameter("@PayAmt", vipDeposit.PayAmt));
                    // The cash-flow balance column takes the deposit's SubAmt value.
                    paraInsertCashflowList.Add(new SQLiteParameter("@BalanceAmt", vipDeposit.SubAmt));
                    paraInsertCashflowList.Add(new SQLiteParameter("@PresentAmt", vipDeposit.PresentAmt));
                    // Type '0' marks a deposit row. IsCanUnDeposit and GetVipCashFlow in
                    // VipCashFlowDao read only rows of this type.
                    paraInsertCashflowList.Add(new SQLiteParameter("@Type", "0"));
                    paraInsertCashflowList.Add(new SQLiteParameter("@OperId", vipDeposit.OperId));
                    // OperDate here is the current clock time, not vipRecharge.OperDate, so the
                    // cash-flow row and the header can carry different timestamps.
                    paraInsertCashflowList.Add(new SQLiteParameter("@OperDate", DateTime.Now));
                    paraInsertCashflowList.Add(new SQLiteParameter("@BranchId", vipDeposit.PosBranchId));
                    paraInsertCashflowList.Add(new SQLiteParameter("@Memo", "POS系统充值流水"));
                    paraInsertCashflowList.Add(new SQLiteParameter("@RechargeSchemeId", vipDeposit.RechargeSchemeId));
                    // The cash flow's OnlineSheetId column is filled from the deposit's
                    // OnlineRechargeSchemeId.
                    paraInsertCashflowList.Add(new SQLiteParameter("@OnlineSheetId", vipDeposit.OnlineRechargeSchemeId));
                    // The cash-flow row is always written with TransFlag '1', whatever the
                    // header's TransFlag is.
                    paraInsertCashflowList.Add(new SQLiteParameter("@TransFlag", "1"));
                    paraInsertCashflowList.Add(new SQLiteParameter("@SalesMan", vipDeposit.SalesMan));
                    // DutyTime is stored as a yyyy-MM-dd string, which drops the time of day.
                    paraInsertCashflowList.Add(new SQLiteParameter("@DutyTime", vipDeposit.DutyTime.ToString("yyyy-MM-dd")));
                    // VipRechargeId links the cash-flow row to the header inserted next, and it is
                    // the value IsCanUnDeposit hands back.
                    paraInsertCashflowList.Add(new SQLiteParameter("@VipRechargeId", vipRecharge.Id));
                    SQLiteHelper.ExecuteNonQuery_Sale(insertcashflowSql, myTrans, paraInsertCashflowList.ToArray());
                }

                string insertSqlvipRecharge = @"Insert Into VipRecharge
                   ([Id],[Type],[BranchId],[VipId],[Amount],[BusinessDate],[OperId],[OperDate]
                        ,[OperBranchId],[Memo],[TransFlag],RechargeSchemeId,OnlineRechargeSchemeId,OnlinePresentIntegral,PayAmt,PresentAmt,LimitPresentAmt,ReturnDeposit,SalesMan,DutyTime)
                     values             (@Id,@Type,@BranchId,@VipId,@Amount,@BusinessDate,@OperId,@OperDate,@OperBranchId,@Memo,@TransFlag,@RechargeSchemeId,@OnlineRechargeSchemeId,@OnlinePresentIntegral,@PayAmt,@PresentAmt,@LimitPresentAmt,@ReturnDeposit,@SalesMan,@DutyTime)";
                // Named parameters are bound by name, so the order of the Add calls need not
                // follow the column list.
                List<SQLiteParameter> parameterList = new List<SQLiteParameter>();
                parameterList.Add(new SQLiteParameter("@Id", vipRecharge.Id));
                parameterList.Add(new SQLiteParameter("@Type", vipRecharge.Type));
                parameterList.Add(new SQLiteParameter("@BranchId", vipRecharge.BranchId));
                parameterList.Add(new SQLiteParameter("@VipId", vipRecharge.VipId));
                parameterList.Add(new SQLiteParameter("@BusinessDate", vipRecharge.BusinessDate));
                parameterList.Add(new SQLiteParameter("@Amount", vipRecharge.Amount));
                parameterList.Add(new SQLiteParameter("@PresentAmt", vipRecharge.PresentAmt));
                parameterList.Add(new SQLiteParameter("@LimitPresentAmt", vipRecharge.LimitPresentAmt));
                parameterList.Add(new SQLiteParameter("@OperId", vipRecharge.OperId));
                parameterList.Add(new SQLiteParameter("@OperDate", vipRecharge.OperDate));
                parameterList.Add(new SQLiteParameter("@OperBranchId", vipRecharge.OperBranchId));
                parameterList.Add(new SQLiteParameter("@Memo", vipRecharge.Memo));
                parameterList.Add(new SQLiteParameter("@RechargeSchemeId", vipRecharge.RechargeSchemeId));
                parameterList.Add(new SQLiteParameter("@OnlineRechargeSchemeId", vipRecharge.OnlineRechargeSchemeId));
                parameterList.Add(new SQLiteParameter("@OnlinePresentIntegral", vipRecharge.OnlinePresentIntegral));
                parameterList.Add(new SQLiteParameter("@PayAmt", vipRecharge.PayAmt));
                parameterList.Add(new SQLiteParameter("@TransFlag", vipRecharge.TransFlag));
                parameterList.Add(new SQLiteParameter("@ReturnDeposit", vipRecharge.ReturnDeposit));
                parameterList.Add(new SQLiteParameter("@SalesMan", vipRecharge.SalesMan));
                parameterList.Add(new SQLiteParameter("@DutyTime", vipRecharge.DutyTime.ToString("yyyy-MM-dd")));
                // The header is inserted whether or not a cash-flow row was written. Its DutyTime
                // uses the same date-only format as the cash flow.
                ExecuteNonQuery_Sale(insertSqlvipRecharge, myTrans, parameterList.ToArray());

                string insertSqlEntry = @"insert into VipRechargeEntry (SheetId,Sequence,PayWay,CardId,CoinId,ExchangeRate,PayAmt,Memo,SellWay,EvtatixPayMemo) values(@SheetId,@Sequence,@PayWay,@CardId,@CoinId,@ExchangeRate,@PayAmt,@Memo,@SellWay,@EvtatixPayMemo)";
                List<SQLiteParameter> parameterListEntry = new List<SQLiteParameter>();
                // VipRechargeEntryList must not be null, and an empty list adds no entry rows.
                // Each entry's own SheetId is written, so it must equal vipRecharge.Id for
                // SearchRechargeEntryById to find the entries.
                foreach (VipRechargeEntry entry in vipRecharge.VipRechargeEntryList)
                {
                    parameterListEntry.Add(new SQLiteParameter("@SheetId", entry.SheetId));
                    parameterListEntry.Add(new SQLiteParameter("@Sequence", entry.Sequence));
                    parameterListEntry.Add(new SQLiteParameter("@PayWay", entry.PayWay));
                    parameterListEntry.Add(new SQLiteParameter("@SellWay", entry.SellWay));
                    parameterListEntry.Add(new SQLiteParameter("@CardId", entry.CardId));
                    parameterListEntry.Add(new SQLiteParameter("@CoinId", entry.CoinId));
                    parameterListEntry.Add(new SQLiteParameter("@ExchangeRate", entry.ExchangeRate));
                    parameterListEntry.Add(new SQLiteParameter("@PayAmt", entry.PayAmt));
                    parameterListEntry.Add(new SQLiteParameter("@Memo", entry.Memo));
                    parameterListEntry.Add(new SQLiteParameter("@EvtatixPayMemo", entry.EvtatixPayMemo));
                    ExecuteNonQuery_Sale(insertSqlEntry, myTrans, parameterListEntry.ToArray());
                }
                isSuccess = true;
            }
            catch (Exception ex)
            {
                // A failing insert leads to a rollback and a rethrow, so the method never returns
                // false. Because the catch always rethrows, the commit below is reached only when
                // every insert succeeded.
                SQLiteHelper.RollbackTransaction_Sale(new SQLiteTransaction[0]);
                throw ex;
            }
            SQLiteHelper.CommitTransaction_Sale(new SQLiteTransaction[0]);


            return isSuccess;
        }
    }
}
