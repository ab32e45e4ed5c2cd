/*
 * Records which branches grant credit to a member, in VipCreditBranchGrant, and answers credit
 * queries. Save_Before inserts one grant row and sets the member's VipCreditBranchGrantFlag to
 * '1'. IsExistsVipCreditBranchGrant counts matching rows. GetDT lists members granted at the
 * branches that Sys_Fn_Select_OperatorBranch returns for an operator. GetValidCreditAmt gets its
 * amount from the database function Bi_Fn_Get_VipValidCreditAmt.
 */
using System;
using System.Data;
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Vip
{
    public class VipCreditBranchGrantDao : BaseDao
    {
        public void Save_Before(string key, string branchIds)
        {
            // The whole branchIds string is stored as one row's BranchId.
            Context.Execute("insert into VipCreditBranchGrant(VipId,BranchId)"
                        + "values(" + SqlUtil.GetSQLValue(key)
                  + "," + SqlUtil.GetSQLValue(branchIds)
                        + ")");

                Context.Execute("update  Vip set VipCreditBranchGrantFlag='1' where Id=@Id", new SqlParameter("@Id", key ?? ""));
            
        }

        public bool IsExistsVipCreditBranchGrant(string vipId, string branchId)
        {
            bool IsTrue = false;
            string sql = "select count(1) from VipCreditBranchGrant where VipId=@VipId and BranchId=@BranchId";
            // count(1) always returns a single row, so GetScalar yields a number. Any positive
            // count gives true.
            int n = Convert.ToInt32(Context.GetScalar(sql, new SqlParameter("@VipId", vipId ?? ""), new SqlParameter("@BranchId", branchId ?? "")).ToString());
            if (n > 0)
            {
                IsTrue = true;
            }
            return IsTrue;

        }

        public void delete(string vipId)
        {
            Context.Execute("delete from VipCreditBranchGrant where VipId=" + SqlUtil.GetSQLValue(vipId));
        }

        /// <summary>
        /// 查找有信用权限的会员
        /// </summary>
        /// <param name="OperId"></param>
        /// <returns></returns>
        public IDataReader GetDT(string OperId)
        {
            string sql = " select VipId from VipCreditBranchGrant where BranchId in" +
            " ( SELECT * FROM    Sys_Fn_Select_OperatorBranch(@OperId)) ";

            return Context.GetRecordReader(sql, new SqlParameter("@OperId", OperId ?? ""));
        }

        public decimal GetValidCreditAmt(string vipId, decimal defCreditAmt)
        {
            string sql = " select dbo.Bi_Fn_Get_VipValidCreditAmt(@VipId,@DefCreditAmt)";

            // Both values are passed to the database function, and its result is converted to
            // decimal.
            return Convert.ToDecimal(Context.GetScalar(sql, new SqlParameter("@VipId", vipId ?? ""), new SqlParameter("@DefCreditAmt", defCreditAmt)));

        }
    }
}
