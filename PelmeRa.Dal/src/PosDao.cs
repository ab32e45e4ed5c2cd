/*
 * Answers three questions about POS rows. Does a POS id exist in a branch? How many terminals have
 * AI20Flag '1'? Does a given terminal in a branch have that flag? Each runs a single COUNT(*)
 * through Context.GetScalar and converts the result with BaseUtil.VarToInt. Null arguments become
 * empty strings, so every parameter carries a value.
 */
using System.Linq;
using PelmeRa.Model;
using LanteTec.Dal;

using ZalvoRa.Core;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public partial class PosDao : BaseDao
    {
        #region [检查是否存在请运通配置的posId]
        /// <summary>
        /// Returns the raw count rather than a flag, so a result above 1 means duplicate
        /// POSId/BranchId rows.
        /// </summary>
        public int IsExitsPosId( string posId, string branchId)
        {
            string strSQL = @"  select COUNT(*) from POS where POSId=@PosId and BranchId=@BranchId";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@PosId", posId ?? string.Empty),
                new SqlParameter("@BranchId", branchId ?? string.Empty)
            };
            return BaseUtil.VarToInt(Context.GetScalar(strSQL, parameters));
        }
        #endregion

        #region [已授权的详细张数]
        public int AIAuthCount()
        {
            string strSQL = " select COUNT(*) from POS where AI20Flag='1'";
            return BaseUtil.VarToInt(Context.GetScalar(strSQL));
        }
        #endregion

        #region [检查POS是否在AI授权中]
        /// <summary>
        /// [检查POS是否在AI授权中]
        /// </summary>
        public bool IsAiAuthorization(string BranchId,string PosId)
        {
            string strSQL = @" select COUNT(*) from POS where AI20Flag='1' and Branchid=@BranchId and POSID=@PosId";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@BranchId", BranchId ?? string.Empty),
                new SqlParameter("@PosId", PosId ?? string.Empty)
            };
            // Any positive count, duplicates included, is reported as authorized.
            return BaseUtil.VarToInt(Context.GetScalar(strSQL, parameters)) > 0;
        }
        #endregion
    }
}
