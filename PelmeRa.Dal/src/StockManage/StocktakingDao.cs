/*
 * Answers three yes/no questions for stocktaking: whether a batch already has approved Stocktaking
 * sheets, whether it has unapproved ones, and whether any StockFlow row exists for a branch within
 * a time window. Each method builds a parameterised COUNT, binds null strings as empty strings,
 * and returns true when the count is above zero.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using ZalvoRa.Core;
using LanteTec.Dal;

namespace PelmeRa.Dal.StockManage
{
    /// <summary>
    /// 商品库存实盘Dao
    /// </summary>
    public class StocktakingDao : BaseDao
    {
        /// <summary>
        /// 盘点时，判断是否存在过多
        /// </summary>
        /// <param name="BatchId">盘点批次</param>
        /// <returns>true:过多 false:不过多</returns>
        public bool IsExistMoreBill(string BatchId)
        {
            // Any approved Stocktaking sheet in the batch gives true.
            string sql = "SELECT COUNT(*) FROM Stocktaking WHERE BatchId=@BatchId and ApproveFlag='1' ";
            if (BaseUtil.VarToInt(this.Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@BatchId", BatchId ?? string.Empty) })) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 盘点时，判断是否存在记录
        /// </summary>
        /// <param name="BatchId">盘点批次</param>
        /// <returns>true:存在 false:不存在</returns>
        public bool IsExistMoreBillNApprove(string BatchId)
        {
            // Same count for sheets with ApproveFlag '0'. A sheet with a null flag is counted by
            // neither this method nor IsExistMoreBill.
            string sql = "SELECT COUNT(*) FROM Stocktaking WHERE BatchId=@BatchId and ApproveFlag='0' ";
            if (BaseUtil.VarToInt(this.Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@BatchId", BatchId ?? string.Empty) })) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否存在过期批次的单据
        /// </summary>
        /// <param name="BranchId">盘点分店</param>
        /// <param name="backUpTime">最近回滚时间</param>
        /// <param name="takingTime">最近盘点时间</param>
        /// <returns>True表示存在过期批次的单据</returns>
        public bool IsExistSheetByLockTime(string BranchId, DateTime backUpTime, DateTime takingTime)
        {
            // BETWEEN includes both ends, so a StockFlow row dated exactly at backUpTime or
            // takingTime counts. If backUpTime is later than takingTime, the range is empty and
            // the result is false.
            string sql = "select count(*) from ( SELECT * FROM dbo.StockFlow where branchId=@BranchId AND OperDate BETWEEN @BackUpTime AND @TakingTime) as t";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@BranchId", BranchId ?? string.Empty),
                new SqlParameter("@BackUpTime", backUpTime),
                new SqlParameter("@TakingTime", takingTime)
            };
            if (BaseUtil.VarToInt(this.Context.GetScalar(sql, parameters)) <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
