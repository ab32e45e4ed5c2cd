/*
 * Reads and sets the UnionPayFlag of branches. It counts branches with flag '0', tests one branch
 * for flag '0', and stores the flag together with an authorizing operator and a memo.
 */
#region Using

using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
	/// <summary>
	/// SysBranchDao 的摘要说明。
	/// </summary>
	public class SysBranchDao:BaseDao 
	{
        #region 扩展接口
        /// <summary>
        /// 统计未使用聚合支付的门店
        /// </summary>
        /// <returns></returns>
        public int UseUnionPayCount()
        {
            // Only branches whose UnionPayFlag is exactly '0' are counted; branches with any other
            // value or with a null flag are not.
            string sql = "select count(1) from branch where UnionPayFlag='0'";

            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }
        /// <summary>
        /// 聚合支付门店是否存在
        /// </summary>
        /// <returns></returns>
        public bool existsUnionPay(string branchId)
        {
            // True only when the branch exists and its flag is '0', so a flag of '1' and an
            // unknown Id both give false.
            string sql = @"select count(1) from branch where Id=@BranchId and unionPayFlag='0'";
            SqlParameter[] parms = { new SqlParameter("@BranchId", branchId ?? string.Empty) };

            // default(int) is 0, so any count of one or more yields true.
            return BaseUtil.VarToInt(Context.GetScalar(sql, parms)) > default(int);
        }
        /// <summary>
        /// 聚合支付授权
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="unionPayFlag"></param>
        /// <param name="authBelongOperId"></param>
        /// <param name="authMemo"></param>
        public void SaveAuthUnionPay(string branchId, string unionPayFlag, string authBelongOperId, string authMemo)
        {
            // All three fields are written in one UPDATE. Null arguments are stored as empty
            // strings, and an unknown branchId updates nothing.
            string sql = @"update Branch set UnionPayFlag=@UnionPayFlag,AuthBelongOperId=@AuthBelongOperId,AuthMemo=@AuthMemo where Id=@BranchId";
            SqlParameter[] parms = { new SqlParameter("@UnionPayFlag", unionPayFlag ?? string.Empty),
                                     new SqlParameter("@AuthBelongOperId", authBelongOperId ?? string.Empty),
                                     new SqlParameter("@AuthMemo", authMemo ?? string.Empty),
                                     new SqlParameter("@BranchId", branchId ?? string.Empty) };

            Context.Execute(sql, parms);
        }
        #endregion
    }
}
