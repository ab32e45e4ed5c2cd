/*
 * Keeps a table of branch and member class id pairs. TrunCate empties it and InsertItem adds one
 * pair per call, so a full list can be written by truncating and then inserting each pair.
 */
using System;
using System.Data.SqlClient;
using LanteTec.Model;
using LanteTec.Dal;

namespace PelmeRa.Dal.Vip
{
    public class NoneMatterCardBranchVipDao : BaseDao
    {
        public void TrunCate()
        {
            Context.Execute("TRUNCATE TABLE NoneMatterCardBranchVip");
        }

        public int InsertItem(string branchId, string vipClsId)
        {
            int ret = 0;
            try
            {
                // A null id is stored as an empty string, and the return value is whatever
                // Context.Execute reports.
                string sqlText = @"INSERT INTO dbo.NoneMatterCardBranchVip ( BranchId, VipClsId ) VALUES  (@BranchId,@VipClsId)";
                SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@BranchId", branchId ?? string.Empty),
                    new SqlParameter("@VipClsId", vipClsId ?? string.Empty)
                };
                ret = Context.Execute(sqlText, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ret;
        }

    }
}
