/*
 * Reads the Id and Name of each function group in one module from SysFuncGroup through the
 * inherited Context, sending a null module id as an empty string.
 */
namespace PelmeRa.Dal
{
	using LanteTec.Dal;
	using System.Data;
	using System.Data.SqlClient;
    using ZalvoRa.Core;
    using PelmeRa.Model;

	public class SysFuncGroupDao : BaseDao
	{
        public virtual IDataReader GetFuncGroupData(string moduleId)	
		{
			string strSql = "SELECT Id,Name FROM dbo.SysFuncGroup WHERE ModuleId=@moduleId ";
			SqlParameter[] parameterValues = new SqlParameter[] { new SqlParameter("@moduleId", SqlDbType.NVarChar) };
			parameterValues[0].Value = moduleId ?? "";
			return base.Context.GetRecordReader(strSql, parameterValues);
        }
	}
}
