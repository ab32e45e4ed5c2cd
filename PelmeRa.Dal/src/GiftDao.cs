/*
 * Reads gift stock for a branch, lowers stock, and writes point-change rows into IntegralFlow,
 * using the Context inherited from BaseDao. Each IntegralFlow insert is an INSERT ... SELECT from
 * Vip, so TotalConsAmt and SettleIntegral come from the member's Vip row as it is when the
 * statement runs. None of these methods update Vip itself. The write methods do nothing when a key
 * argument is an empty string, but a null key passes that test and is then bound as "".
 */
using PelmeRa.Model;
using LanteTec.Dal;
using System.Data;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
	public class GiftDao : BaseDao
	{
        /// <summary>
        /// 获取礼品数据源
        /// </summary>
        public IDataReader ListGiftD(string BranchId)
        {
            // The where clause filters on b.BranchId and b.StockQty, so the left join keeps only
            // gifts that have a stock row for this branch with positive quantity. Number is the
            // constant 1 in every row.
            string strsql = @" select a.Id as Id, a.Name as Name, a.Unit as Unit, a.DeductionIntegral as DeductionIntegral, b.StockQty as StockQty, 1 as Number from Gift a
                                          left join GiftStock b on b.GiftId = a.Id where b.BranchId = @BranchId  and a.Status ='1' and b.StockQty>0 ";
            // The caller receives an open IDataReader and is responsible for closing it.
            return Context.GetRecordReader(strsql, new SqlParameter[] { new SqlParameter("@BranchId", BranchId ?? "") });
        }
        /// <summary>
        /// 兑换礼品消耗积分
        /// </summary>
        public void ChangeIntegralGiftD(string BranchId, string vipId, double IntegralSum, string userId, string memo)
        {
            // Only "" is rejected here; a null BranchId or vipId still runs the insert with "" as
            // its value, and the select then matches no Vip row.
            if (BranchId != "" && vipId != "")
            {
                // OperType '1' stores the spent amount and SettleIntegral = Integral -
                // @IntegralSum, e.g. Integral 500 and IntegralSum 120 give 380. A NULL
                // Vip.Integral makes SettleIntegral NULL because this subtraction has no isnull. A
                // vipId with no Vip row inserts nothing and raises no error.
                string sql = @" insert into IntegralFlow(VipId, BranchId, OperType, OperId, OperDate, OperDescription,
                                              Amt, Integral, TotalConsAmt, SettleIntegral,Memo) 
                                              select @VipId, @BranchId, '1', @UserId, getdate(), '积分兑换礼品', '0', @IntegralSum, TotalConsAmt, Integral - @IntegralSum, @Memo from Vip where Id = @VipId ";
                Context.Execute(sql, new SqlParameter[]
                {
                    new SqlParameter("@VipId", vipId ?? ""),
                    new SqlParameter("@BranchId", BranchId ?? ""),
                    new SqlParameter("@UserId", userId ?? ""),
                    new SqlParameter("@IntegralSum", IntegralSum),
                    new SqlParameter("@Memo", memo ?? "")
                });
            }
        }

        /// <summary>
        /// 赠与积分增加积分
        /// </summary>
        public void AwardIntegralGiftD(string BranchId, string vipId, double IntegralSum, string userId, string memo)
        {
            if (BranchId != "" && vipId != "")
            {
                // OperType '2' with SettleIntegral = isnull(Integral,0) + @IntegralSum, so a
                // member with NULL Integral and IntegralSum 50 gets 50.
                string sql = @" insert into IntegralFlow(VipId, BranchId, OperType, OperId, OperDate, OperDescription,
                                              Amt, Integral, TotalConsAmt, SettleIntegral,Memo) 
                                              select @VipId, @BranchId, '2', @UserId, getdate(), '积分增减', '0', @IntegralSum, TotalConsAmt, isnull(Integral,0) + @IntegralSum, @Memo from Vip where Id = @VipId ";
                Context.Execute(sql, new SqlParameter[]
                {
                    new SqlParameter("@VipId", vipId ?? ""),
                    new SqlParameter("@BranchId", BranchId ?? ""),
                    new SqlParameter("@UserId", userId ?? ""),
                    new SqlParameter("@IntegralSum", IntegralSum),
                    new SqlParameter("@Memo", memo ?? "")
                });
            }
        }
        /// <summary>
        /// 初始赠与积分增加积分
        /// </summary>
        public void AwardIntegralGiftDInsert(string BranchId, string vipId, double IntegralSum, string userId, string memo)
        {
            if (BranchId != "" && vipId != "")
            {
                // Same shape as the award row, but SettleIntegral is the current
                // isnull(Integral,0) without adding @IntegralSum, so the amount is recorded while
                // the settled balance stays as it was.
                string sql = @" insert into IntegralFlow(VipId, BranchId, OperType, OperId, OperDate, OperDescription,
                                              Amt, Integral, TotalConsAmt, SettleIntegral,Memo) 
                                              select @VipId, @BranchId, '2', @UserId, getdate(), '系统导入', '0', @IntegralSum, TotalConsAmt, isnull(Integral,0), @Memo from Vip where Id = @VipId ";
                Context.Execute(sql, new SqlParameter[]
                {
                    new SqlParameter("@VipId", vipId ?? ""),
                    new SqlParameter("@BranchId", BranchId ?? ""),
                    new SqlParameter("@UserId", userId ?? ""),
                    new SqlParameter("@IntegralSum", IntegralSum),
                    new SqlParameter("@Memo", memo ?? "")
                });
            }
        }

        /// <summary>
        /// 新增积分员工操作记录
        /// </summary>
        public void GiftAwardGiftInsertleft(string BranchId, string userId)
        {
            // Only BranchId is checked; a null userId is bound as "".
            if (BranchId != "")
            {
                // There is no where clause, so this inserts one OperType '4' row for every Vip
                // row. Each row copies that member's current Integral, and Memo receives
                // Vip.TotalIntegral.
                string sql = @" insert into IntegralFlow(VipId, BranchId, OperType, OperId, OperDate, OperDescription,
                                              Amt, Integral, TotalConsAmt, SettleIntegral,Memo) 
                                              select Vip.Id, @BranchId, '4', @UserId, getdate(), '积分变更', '0', Vip.Integral, TotalConsAmt, isnull(Integral,0),Vip.TotalIntegral from Vip";
                Context.Execute(sql, new SqlParameter[]
                {
                    new SqlParameter("@BranchId", BranchId ?? ""),
                    new SqlParameter("@UserId", userId ?? "")
                });
            }
        }
        /// <summary>
        /// 礼品库存减少
        /// </summary>
        public void ChangeGiftStockD(string BranchId, string GiftId, string ChangeNum)
        {
            if (BranchId != "" && GiftId != "")
            {
                // ChangeNum arrives as text and SQL Server converts it for the subtraction. No
                // lower bound is applied, so a ChangeNum above StockQty leaves a negative
                // quantity. A BranchId/GiftId pair with no row updates nothing.
                string sql = @" update GiftStock
                                              set StockQty = StockQty - @ChangeNum
                                              where BranchId =@BranchId and GiftId =@GiftId ";
                Context.Execute(sql, new SqlParameter[]
                {
                    new SqlParameter("@ChangeNum", ChangeNum ?? ""),
                    new SqlParameter("@BranchId", BranchId ?? ""),
                    new SqlParameter("@GiftId", GiftId ?? "")
                });
            }
        }
        /// <summary>
        /// 按编号查询礼品
        /// </summary>
        public IDataReader GetGiftId(string str)
        {
            // The query returns the Id itself, so callers learn whether the gift exists by whether
            // the reader yields a row.
            string strsql = "select Id from Gift where Id=@Id";
            return Context.GetRecordReader(strsql, new SqlParameter[] { new SqlParameter("@Id", str ?? "") });
        }
	}
}
