/*
 * Records which branches a VIP class is granted to in VipClsBranchGrant and sets the class's
 * SuperBranchGrantFlag at the same time. The save methods only insert, so existing rows for the
 * class remain unless delete runs first.
 */
using System;
using System.Data;
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Vip
{
    public class VipClsBranchGrantDao : BaseDao
    {
        /// <summary>
        /// Inserts a single row whose BranchId is the whole branchIds value, then sets the flag to
        /// '1'.
        /// </summary>
        public void Save_Before(string key, string branchIds)
        {
            Context.Execute("insert into VipClsBranchGrant(VipClsId,BranchId)"
                  + "values(" + SqlUtil.GetSQLValue(key)
                  + "," + SqlUtil.GetSQLValue(branchIds)
                  + ")");


                Context.Execute("update  VipCls set SuperBranchGrantFlag='1' where Id=@Id", new SqlParameter("@Id", key ?? ""));
            
        }

        /// <summary>
        /// An empty branchIds grants every branch whose Property is not '9' and sets the flag to
        /// '0'. Otherwise only listed ids that exist in Branch are inserted and the flag becomes
        /// '1'.
        /// </summary>
        public void Save_BeforeNew(string key, string branchIds="")
        {
            if (branchIds == "")
            {
                Context.Execute("insert into VipClsBranchGrant(VipClsId,BranchId)  select " + SqlUtil.GetSQLValue(key) +
                    ",Id from Branch where Property <> '9'");
                Context.Execute("update  VipCls set SuperBranchGrantFlag='0' where Id=@Id", new SqlParameter("@Id", key ?? ""));
            }
            else
            {
                Context.Execute("insert into VipClsBranchGrant(VipClsId,BranchId)  select " + SqlUtil.GetSQLValue(key) + 
                    ",Id from Branch where id in (" + ToSqlInList(branchIds) + ")");
                Context.Execute("update  VipCls set SuperBranchGrantFlag='1' where Id=@Id", new SqlParameter("@Id", key ?? ""));
            }
        }

        /// <summary>
        /// Each comma-separated entry is trimmed, stripped of surrounding quotes with doubled
        /// quotes undone, then re-quoted by GetSQLValue, so "'A','B'" and "A,B" build the same
        /// list.
        /// </summary>
        private static string ToSqlInList(string ids)
        {
            string[] parts = ids.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = SqlUtil.GetSQLValue(parts[i].Trim().Trim('\'').Replace("''", "'"));
            }
            return string.Join(",", parts);
        }

        /// <summary>
        /// True when at least one grant row exists for this class and branch.
        /// </summary>
        public bool IsExistsVipClsBranchGrant(string vipClsId, string branchId)
        {
            bool IsTrue = false;
            string sql = "select count(1) from VipClsBranchGrant where vipclsId=@VipClsId and BranchId=@BranchId";
            int n = Convert.ToInt32(Context.GetScalar(sql, new SqlParameter("@VipClsId", vipClsId ?? ""), new SqlParameter("@BranchId", branchId ?? "")).ToString());
            if (n > 0)
            {
                IsTrue = true;
            }
            return IsTrue;

        }


        /// <summary>
        /// Removes every grant row of the class; the SuperBranchGrantFlag is left as it was.
        /// </summary>
        public void delete(string VipClsId)
        {
            Context.Execute("delete from VipClsBranchGrant where VipClsId=" + SqlUtil.GetSQLValue(VipClsId));
        }

        /// <summary>
        /// 查找会员权限卡
        /// </summary>
        /// <param name="OperId"></param>
        /// <returns></returns>
        public IDataReader GetDT(string OperId)
        {
            // Lists classes granted to at least one branch returned by
            // Sys_Fn_Select_OperatorBranch for the operator; distinct removes repeats across
            // branches.
            string sql = " select distinct VipClsId from VipClsBranchGrant where BranchId in" +
            " ( SELECT * FROM    Sys_Fn_Select_OperatorBranch(@OperId)) ";

            return Context.GetRecordReader(sql, new SqlParameter("@OperId", OperId ?? ""));
        }

    }
}
