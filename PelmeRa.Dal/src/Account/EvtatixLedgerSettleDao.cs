/*
 * Checks whether a ledger settlement Id is already in the EvtatixLedgerSettle table.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;

namespace PelmeRa.Dal.Account
{
    public class EvtatixLedgerSettleDao : BaseDao
    {
        /// <summary>
        /// 验证ID是否已经被使用
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool IsExisIdNew(string Id)
        {
            string sql = "select Id from EvtatixLedgerSettle  where Id  = @Id ";
            // Any non-empty value returned means the row exists; a null Id is looked up as an
            // empty string.
            if (!string.IsNullOrEmpty(BaseUtil.VarToStr(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Id", Id ?? string.Empty) }))))
            {
                return true;
            }
            return false;
        }
    }
}
