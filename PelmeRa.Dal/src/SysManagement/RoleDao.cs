/*
 * Deletes roles, counts how many of a set of roles use DisplayWay '1', and checks the stored
 * CustId authorization value against a fixed marker string.
 */
#region Using

using System;
using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
    /// <summary>
    /// RoleDao 的摘要说明。
    /// </summary>
    public class RoleDao : BaseDao
    {
        #region 扩展接口

        public void Delete(string key)
        {
            Context.Execute("delete from Role where Id=" + SqlUtil.GetSQLValue(key));
        }


        public int GetShowWorkSpaceWay(string roleId)
        {
            // roleId is a ';'-separated list: it is rendered as a SQL literal, ';' is trimmed from
            // both ends, and Sys_Fn_Split_By_Char splits it. Example: roles R1 and R2, where only
            // R2 has DisplayWay '1', give 1.
            string sql = string.Format(@"select count(DisplayWay) from Role a where a.Id IN (SELECT SplitContent FROM Sys_Fn_Split_By_Char({0},';'))and DisplayWay='1'", @SqlUtil.GetSQLValue(roleId).Trim(';'));

            return BaseUtil.VarToInt(Context.GetScalar(sql));
        }
        /// <summary>
        /// 判断专卖店加网购版是否有自己的CustId
        /// </summary>
        /// <returns></returns>
        public bool IsCustId()
        {
            #region 如果是专卖店加网购版，则不能用别人的USB Key登录

            // Yields the Value of the row named exactly CustId. It yields '' when no name contains
            // CustId, and ISNULL also turns a missing or null Value into ''.
            string sql = string.Format(@"  DECLARE @Value VARCHAR(200)    
  IF EXISTS (SELECT 1 FROM dbo.SysSoftWareAuth
					WHERE Name LIKE '%CustId%') 
  BEGIN SELECT @Value = Value
				FROM dbo.SysSoftWareAuth
				WHERE Name = 'CustId' END     
  ELSE    
  BEGIN SET @Value = '' END   SELECT ISNULL(@Value,'')");

            // The check passes only when the returned value contains the fixed marker; any other
            // value, including '', gives false.
            if (!BaseUtil.VarToStr(Context.GetScalar(sql)).Contains("5BacmzsHfkJRfUpvpW05pjV7NOVMXiq1U11r8cJKOqpy8Y6QG0CMRQ"))
            {
                //只能有一个CustId授权给专卖店加网购使用,此CustId在专卖店加网购软件进行授权时可以登录，其他专卖店加网购授权版暂时不能登录。
             
                return false;
            }
            #endregion

            return true;
        }

        #endregion
    }
}
