/*
 * Deletes UnionPayMerchant rows by MerchantId, tests whether a MerchantId exists, and counts all
 * merchants.
 */
#region Using

using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
	/// <summary>
	/// UnionPayMerchant 的摘要说明。
	/// </summary>
	public class UnionPayMerchantDao:BaseDao
    {
        #region 扩展接口

        public void Delete(string key)
        {
            // Removes every row with that MerchantId, the same key that IsExistId checks.
            Context.Execute("delete from UnionPayMerchant where MerchantId=" + SqlUtil.GetSQLValue(key));
        }
        /// <summary>
        /// 检测是否存在
        /// </summary>
        /// <param name="id">MerchantId</param>
        /// <returns></returns>
        public bool IsExistId(string id)
        {
            string sql = @"select count(*) from UnionPayMerchant where MerchantId = @MerchantId";
            SqlParameter[] parms = { new SqlParameter("@MerchantId", id ?? string.Empty) };
            // A count that VarToInt turns into zero or less gives false; one or more matching rows
            // give true.
            if (BaseUtil.VarToInt(Context.GetScalar(sql, parms)) <= 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 查询联拉商户数据
        /// </summary>
        /// <returns></returns>
        public int UnionPayMerchantCount()
        {
            // COUNT(0) counts every row, the same as COUNT(*); the constant is not a column.
            string sql = "select COUNT(0) from UnionPayMerchant";

            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }
        #endregion
    }
}
