/*
 * Builds a DbContext on the SQL Server driver and opens it before returning it.
 */
using System.Data.SqlClient;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：DbFactory
	/// </summary>
	public class DbFactory
	{
		public static DbContext CreateContext()
		{
			DbContext result = new DbContext(new SqlServerDbDriver());
			result.Open();
			return result;
		}
	}
}
