/*
 * Sets the RequireValidateMacAddr flag on Role and Operator rows and counts operators that do not
 * have it. SaveSaveSysMacAddrSetting chooses one of four update paths from which of roleId and
 * operId are empty. When operator ids are involved, GetOper turns their semicolon list into a
 * quoted SQL IN list. SaveMacAddrByOper sets the flag together with a branch and a memo for given
 * ids, and GetTotalNotInIds counts operators whose flag is '0' outside a list. Every statement
 * runs through the Context inherited from BaseDao.
 */
using System;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
	public class SysMacAddrSettingDao: BaseDao
	{
        /// <summary>
        /// Scratch field shared by GetOper calls on this instance; GetOper resets it at the start
        /// of each call, so afterwards it holds the last list built.
        /// </summary>
        string oper = string.Empty;
        /// <summary>
        /// 根据Id获取Oper，string∈'";
        /// </summary>
        /// <param name="operId"></param>
        /// <returns></returns>
        private string GetOper(string operId)
        {
            oper = string.Empty;
            // Example: '1001;1002' splits into two parts and becomes '1001','1002'; a single quote
            // inside an id is doubled so it stays inside its literal.
            string[] s = operId.Split(';');
            for (int i = 0; i < s.Length; i++)
            {
                oper += "'" + s[i].Replace("'", "''") + "'" + ",";
            }
            // Removes the comma left after the last item by the loop.
            oper = oper.TrimEnd(',');
            return oper;
        }

        /// <summary>
        /// 保存校验Mac地址设置
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="operId">多个用(";"分开),格式:1001;1002</param>
        /// <returns></returns>
        public bool SaveSysMacAddrSetting(string roleId, string operId = "")
        {
            bool isTrue = false;
            string sql = "";
            // Only operators are given: their flag is cleared and Role rows are left as they are.
            if (roleId == "" && operId != "")//命令设置部分命令需要校验Mac地址，指定角色不可用
            {
                operId = GetOper(operId);
                sql = "update Operator set RequireValidateMacAddr='0' where Id in(" + operId + ")";
                Context.Execute(sql);
                isTrue = true;
            }
            else if (operId == "" && roleId != "")//指定角色都需要校验Mac地址
            {
                // Only a role is given: the role and every operator with that RoleId get flag '1'.
                sql = "update [Role] set RequireValidateMacAddr='1' where Id=" + SqlUtil.GetSQLValue(roleId);
                Context.Execute(sql);
                sql = "update Operator set RequireValidateMacAddr='1' where RoleId=" + SqlUtil.GetSQLValue(roleId);
                Context.Execute(sql);
                isTrue = true;
            }
            else if (operId != "" && roleId != "")
            {
                // Both are given, and the order matters. The role and all its operators are
                // flagged first, and then listed operators of that role are cleared. Running the
                // clear first would let the role-wide update overwrite it.
                operId = GetOper(operId);
                sql = "update [Role] set RequireValidateMacAddr='1' where Id=" + SqlUtil.GetSQLValue(roleId);
                Context.Execute(sql);
                sql = "update Operator set RequireValidateMacAddr='1' where RoleId=" + SqlUtil.GetSQLValue(roleId);
                Context.Execute(sql);
                // The inner select keeps the clear to listed ids that also belong to roleId;
                // listed operators of other roles keep their flag.
                sql = @"update Operator set RequireValidateMacAddr='0' where Id in(
                            select Id from Operator where Id  in(" + operId + ") and RoleId=" + SqlUtil.GetSQLValue(roleId) + ")";
                Context.Execute(sql);
                isTrue = true;
            }
            else//所有都不需要校验
            {
                // Both roleId and operId are empty: the flag is cleared on every Role and Operator
                // row.
                sql = "update [Role] set RequireValidateMacAddr='0'";
                Context.Execute(sql);
                sql = "update Operator set RequireValidateMacAddr='0'";
                Context.Execute(sql);
                isTrue = true;
            }
            // Every branch sets isTrue, so the result is true whenever no Execute call throws.
            return isTrue;
        }

        //设置操作员是否需要 验证Mac地址
        public void SaveMacAddrByOper(string operIds, string macType
                    , string wId, string authBranchId, string authMemo)
        {
            string sql = "";
            // Each of the four values is passed through SqlUtil.GetSQLValue, and wId becomes the
            // whole content of the IN list as one value.
            sql += string.Format(@" update Operator set RequireValidateMacAddr={0},AuthBelongBranchId={1},AuthMemo={2} where  Id in({3})", SqlUtil.GetSQLValue(macType)
                                                   , SqlUtil.GetSQLValue(authBranchId)
                                                   , SqlUtil.GetSQLValue(authMemo)
                                                   , SqlUtil.GetSQLValue(wId));
            Context.Execute(sql);
        }

        /// <summary>
        ///不在指定的操作ids中，校验Mac地址总数
        /// </summary>
        /// <param name="operIds"></param>
        public int GetTotalNotInIds(string operIds)
        {
            // Counts operators whose flag is '0' and whose Id is outside operIds, which is passed
            // through SqlUtil.CheckSQLStr; BaseUtil.VarToInt converts the scalar result.
            int total = BaseUtil.VarToInt(Context.GetScalar("select count(0) from Operator where RequireValidateMacAddr ='0' and Id not in(" +
                SqlUtil.CheckSQLStr(operIds) + ")"));
            return total;
        }
	}
}
