/*
 * Checks POS registration by MAC address against the SysMacAddr table. MacAddrExists returns true
 * only when three things hold: the input is longer than ten characters, exactly one stored row
 * contains it, and that row's ApproveFlag reads as 1. GetApprovingMacAddrList returns every stored
 * address whose ApproveFlag is '1'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using JalnoVo;
using Quanerel.Core;

namespace MiraRen
{
     //<summary>
     //POS注册数据访问类
     //<summary>
    public class SysMacAddrDao:SQLiteHelper
    {
        #region 检查MAC地址

        public bool MacAddrExists(string macAddr)
        {
            bool flag = false;
            // Inputs of ten characters or fewer skip both queries and return false. The LIKE
            // pattern '%' || @MacAddr || '%' matches any row containing the input anywhere. If two
            // rows contain it, the count is 2 and the result is also false.
            if (macAddr.Length > 10)
            {
                string strSql1 = @"select count(*) 
                                                    from SysMacAddr  
                                                   where MacAddr like '%' || @MacAddr || '%'";
                int reInt1 = Convert.ToInt32(ExecuteScalar_Base(strSql1, new SQLiteParameter[] { new SQLiteParameter("@MacAddr", macAddr) }));
                if (reInt1 == 1)
                {
                    string strSql2 = @"select ApproveFlag from SysMacAddr  where MacAddr like '%' || @MacAddr || '%'";
                    // The scalar is compared as text, so only an ApproveFlag whose string form is
                    // exactly "1" counts as approved.
                    flag = ExecuteScalar_Base(strSql2, new SQLiteParameter[] { new SQLiteParameter("@MacAddr", macAddr) }).ToString() == "1" ? true : false;
                }
            }
            return flag;
        }
        /// <summary>
        /// 得到审核通过的MAC列表
        /// </summary>
        /// <returns></returns>
        public List<string> GetApprovingMacAddrList()
        {
            List<string> approvingMacAddrList = new List<string>();
            string sql = "select MacAddr from SysMacAddr where ApproveFlag='1'";
            using (IDataReader reader = ExecuteReader_Base(sql))
            {
                while (reader.Read())
                {
                    // Each MacAddr cell is converted to a string by BaseUtil.VarToStr before it is
                    // added, in the order the reader returns the rows.
                    approvingMacAddrList.Add(BaseUtil.VarToStr(reader["MacAddr"]));
                }
            }
            return approvingMacAddrList;
        }
        #endregion
    }
}
