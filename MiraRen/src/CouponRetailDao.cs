/*
 * Writes coupon sales to the sale database. One method stores the sale header row and the other
 * stores a single payment line, linked to a sale by SheetId and ordered by Sequence. Each call
 * executes one insert on its own, and neither opens a transaction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;
using VelleVel;

namespace MiraRen
{
    /// <summary>
    /// 卡券零售
    /// </summary>
    public class CouponRetailDao : SQLiteHelper
    {
        /// <summary>
        /// Calls CreateConnectionString_Sale before any _Sale helper is used by this instance.
        /// </summary>
        public CouponRetailDao()
        {
            CreateConnectionString_Sale();
        }

        /// <summary>
        /// 插入卡券出售流水表
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool InsertCouponRetailFlow(CouponRetail obj)
        {
            // string.Format receives no arguments here, so the text is used as written. Every
            // column is filled from the property of obj with the same name, one parameter per
            // placeholder.
            string strSql = string.Format(@"insert into CouponRetail(Id,BranchId,VipId,Amount,PayAmt,BusinessDate,OperId,OperBranchId,OperDate,SalesMan,DutyTime,Memo)
                          values(@Id,@BranchId,@VipId,@Amount,@PayAmt,@BusinessDate,@OperId,@OperBranchId,@OperDate,@SalesMan,@DutyTime,@Memo)");
            List<SQLiteParameter> paramList = new List<SQLiteParameter>();
            paramList.Add(new SQLiteParameter("@Id", obj.Id));
            paramList.Add(new SQLiteParameter("@BranchId", obj.BranchId));
            paramList.Add(new SQLiteParameter("@VipId", obj.VipId));
            paramList.Add(new SQLiteParameter("@Amount", obj.Amount));
            paramList.Add(new SQLiteParameter("@PayAmt", obj.PayAmt));
            paramList.Add(new SQLiteParameter("@BusinessDate", obj.BusinessDate));
            paramList.Add(new SQLiteParameter("@OperId", obj.OperId));
            paramList.Add(new SQLiteParameter("@OperBranchId", obj.OperBranchId));
            paramList.Add(new SQLiteParameter("@OperDate", obj.OperDate));
            paramList.Add(new SQLiteParameter("@SalesMan", obj.SalesMan));
            paramList.Add(new SQLiteParameter("@DutyTime", obj.DutyTime));
            paramList.Add(new SQLiteParameter("@Memo", obj.Memo));

            // Returns true when the insert affected at least one row.
            return ExecuteNonQuery_Sale(strSql, paramList.ToArray()) > 0;
        }


        /// <summary>
        /// 插入卡券出售付款流水表
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool InsertCouponRetailPayFlow(CouponRetailPay obj)
        {
            // A payment line carries the coupon sale id in SheetId, its own Sequence, and the way,
            // card, currency with ExchangeRate, amount and SellWay of that payment.
            string strSql = string.Format(@"insert into CouponRetailPay(SheetId,Sequence,PayWay,CardId,CoinId,ExchangeRate,PayAmt,SellWay)
                          values(@SheetId,@Sequence,@PayWay,@CardId,@CoinId,@ExchangeRate,@PayAmt,@SellWay)");
            List<SQLiteParameter> paramList = new List<SQLiteParameter>();
            paramList.Add(new SQLiteParameter("@SheetId", obj.SheetId));
            paramList.Add(new SQLiteParameter("@Sequence", obj.Sequence));
            paramList.Add(new SQLiteParameter("@PayWay", obj.PayWay));
            paramList.Add(new SQLiteParameter("@CardId", obj.CardId));
            paramList.Add(new SQLiteParameter("@CoinId", obj.CoinId));
            paramList.Add(new SQLiteParameter("@ExchangeRate", obj.ExchangeRate));
            paramList.Add(new SQLiteParameter("@PayAmt", obj.PayAmt));
            paramList.Add(new SQLiteParameter("@SellWay", obj.SellWay));

            // As with the sale header, success means at least one affected row.
            return ExecuteNonQuery_Sale(strSql, paramList.ToArray()) > 0;
        }


    }
}
