/*
 * Reads per-role function grants from Sys_RoleGrant, where grant_string holds the permissions of
 * one role for one function. GetWasteFuncs lists functions whose grant string starts with '0'.
 * GetFuncPower returns the whole string for one function.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class RoleGrantDao : BaseDao
    {
        /// <summary>
        /// 获取角色的废单权限Func
        /// </summary>
        public object[] GetWasteFuncs(string roleNo)
        {
            string strSQL = @"
select func_no from Sys_RoleGrant 
where role_no= @roleNo and left(grant_string,1)='0'
";
            SqlParameter[] parameters;
            parameters = new SqlParameter[]
			{
				new SqlParameter("@roleNo",SqlDbType.NVarChar)
			};
            parameters[0].Value = roleNo;
            return Context.GetArray(strSQL, parameters);
        }
        public string GetFuncPower(string roleNo, string funcID)
        {
            string strSQL = @"
	SELECT  
		grant_string
        FROM Sys_RoleGrant  A 
	WHERE A.role_no = @roleNo and A.Func_No=@funcID
";
            SqlParameter[] parameters;
            parameters = new SqlParameter[]
			{
				new SqlParameter("@roleNo",SqlDbType.NVarChar),
				new SqlParameter("@funcID",SqlDbType.NVarChar)
			};
            parameters[0].Value = roleNo;
            parameters[1].Value = funcID;
            // Convert.ToString turns a null scalar into an empty string, so a role with no grant
            // row gets "" rather than null.
            return System.Convert.ToString(Context.GetScalar(strSQL, parameters));
        }
    }
}
