/*
 * Deletes one Department row by Id, with the key rendered as a SQL literal by SqlUtil.GetSQLValue.
 */
#region Using

using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
	/// <summary>
	/// DepartmentDao 的摘要说明。
	/// </summary>
	public class DepartmentDao:BaseDao 
	{
        #region 扩展接口

        public void Delete(string key)
        {
            Context.Execute("delete from Department where Id=" + SqlUtil.GetSQLValue(key));
        }

        #endregion
    }
}
