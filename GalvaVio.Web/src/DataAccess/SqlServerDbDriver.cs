/*
 * SQL Server implementation of IDbDriver that opens SqlConnections, derives parameters with
 * SqlCommandBuilder and binds parameters by name.
 */
using System.Data;
using System.Data.SqlClient;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：SqlServerDbDriver
	/// </summary>
	internal class SqlServerDbDriver : IDbDriver
	{
		void IDbDriver.DeriveParameters(IDbCommand cmd)
		{
			// The direct cast throws InvalidCastException for any command that is not a
			// SqlCommand.
			SqlCommandBuilder.DeriveParameters((SqlCommand)cmd);
		}

		IDbConnection IDbDriver.CreateConnection(string connectionString)
		{
			return new SqlConnection(connectionString);
		}

		bool IDbDriver.UseParamName()
		{
			return true;
		}

		DataSet IDbDriver.GetDataSet(IDbCommand cmd, int startIndex, int pageSize)
		{
			// No DataSet is produced for paged reads through this driver.
			return null;
		}
	}
}
