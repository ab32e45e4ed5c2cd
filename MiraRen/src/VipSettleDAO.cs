/*
 * Writes a VIP settlement to the sale database as one header row in VipSettle plus one
 * VipSettlePay row per pay line. The inherited SQLiteHelper supplies the connection setup, the
 * shared sale transaction and its commit and rollback. InsertVipSettle takes that transaction,
 * inserts the header, then loops over the model's pay lines, and only afterwards commits. Any
 * exception along the way rolls back and yields false.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using JalnoVo;

namespace MiraRen
{
    public class VipSettleDAO : SQLiteHelper
    {
        /// <summary>
        /// Sets up the sale connection string so the inherited _Sale helpers have a database to
        /// work against before InsertVipSettle is called.
        /// </summary>
        public VipSettleDAO()
        {
            SQLiteHelper.CreateConnectionString_Sale();
        }

        /// <summary>
        /// Inserts a settlement header and its pay lines, sharing one UniquenessStr, in one
        /// transaction. An exception makes it return false instead of throwing.
        /// </summary>
        public bool InsertVipSettle(VipSettleModel model)
        {
            bool isTrue = true;
            // The transaction is fetched outside the try, so a failure while obtaining it
            // propagates to the caller instead of returning false.
            SQLiteTransaction myTrans = SQLiteHelper.GetTransaction_Sale();
            try
            {
                List<SQLiteParameter> retailPayParaList = new List<SQLiteParameter>();

                string RetailPaySql = @"insert into VipSettle (UniquenessStr,vipId,SettleAmt,
                                                  OperId,OperDate,PayWay,
                                                  BranchId,DutyTime) 
                                           values(@UniquenessStr,@vipId,@SettleAmt,
                                                  @OperId,@OperDate,@PayWay,
                                                  @BranchId,@DutyTime)";

                retailPayParaList.Add(new SQLiteParameter("@UniquenessStr", model.UniquenessStr));
                retailPayParaList.Add(new SQLiteParameter("@vipId", model.vipId));
                retailPayParaList.Add(new SQLiteParameter("@SettleAmt", model.SettleAmt));
                retailPayParaList.Add(new SQLiteParameter("@OperId", model.OperId));
                retailPayParaList.Add(new SQLiteParameter("@OperDate", model.OperDate));
                // The header PayWay is always "A". The actual pay ways of each line go into
                // VipSettlePay.
                retailPayParaList.Add(new SQLiteParameter("@PayWay", "A"));
                retailPayParaList.Add(new SQLiteParameter("@BranchId", model.BranchId));
                retailPayParaList.Add(new SQLiteParameter("@DutyTime", model.DutyTime));

                // The header goes in before any pay line; if this insert fails, the loop never
                // runs and the catch rolls the transaction back.
                SQLiteHelper.ExecuteNonQuery_Sale(RetailPaySql, myTrans, retailPayParaList.ToArray());

                List<SQLiteParameter> RetailPayParaList = new List<SQLiteParameter>();

                string insertRetailPaySql = "insert into VipSettlePay(UniquenessStr,Sequence,SellWay,PayWay,CardId,CoinId,ExchangeRate,PayAmt,CardBalance) values(@UniquenessStr,@Sequence,@SellWay,@PayWay,@CardId,@CoinId,@ExchangeRate,@PayAmt,@CardBalance)";
                // A null VipSettlePayList throws here and takes the catch path.
                foreach (VipSettlePay rp in model.VipSettlePayList)
                {
                    // Every line is keyed by the model's UniquenessStr, which ties it to the
                    // header written above.
                    RetailPayParaList.Add(new SQLiteParameter("@UniquenessStr", model.UniquenessStr));
                    RetailPayParaList.Add(new SQLiteParameter("@Sequence", rp.Sequence));
                    RetailPayParaList.Add(new SQLiteParameter("@SellWay", rp.SellWay));
                    RetailPayParaList.Add(new SQLiteParameter("@PayWay", rp.PayWay));
                    RetailPayParaList.Add(new SQLiteParameter("@CardId", rp.CardId));
                    RetailPayParaList.Add(new SQLiteParameter("@CoinId", rp.CoinId));
                    RetailPayParaList.Add(new SQLiteParameter("@ExchangeRate", rp.ExchangeRate));
                    RetailPayParaList.Add(new SQLiteParameter("@PayAmt", rp.PayAmt));
                    RetailPayParaList.Add(new SQLiteParameter("@CardBalance", rp.CardBalance));

                    // An empty VipSettlePayList never reaches this insert, so only the header is
                    // written and then committed.
                    SQLiteHelper.ExecuteNonQuery_Sale(insertRetailPaySql, myTrans, RetailPayParaList.ToArray());

                }
            }
            catch
            {
                SQLiteHelper.RollbackTransaction_Sale();
                return false;
            }
            // Committing only after the loop finishes means a failure on a later pay line also
            // discards the header and any earlier lines.
            SQLiteHelper.CommitTransaction_Sale();
            return isTrue;
        }
    }
}
