/*
 * OLE DB implementation of IDbDriver. It creates OleDb connections, derives stored procedure
 * parameters through OleDbCommandBuilder, reports positional rather than named parameters, and
 * fills paged DataSets.
 */
using System.Data;
using System.Data.OleDb;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：OleDbDriver
	/// </summary>
	public class OleDbDriver : IDbDriver
	{
		void IDbDriver.DeriveParameters(IDbCommand cmd)
		{
			OleDbCommandBuilder.DeriveParameters(cmd as OleDbCommand);
		}

		IDbConnection IDbDriver.CreateConnection(string connectionString)
		{
			return new OleDbConnection(connectionString);
		}

		bool IDbDriver.UseParamName()
		{
			return false;
		}

		/// <summary>
		/// Fill copies pageSize rows starting at startIndex into a table named "table". For
		/// example, startIndex 20 and pageSize 10 yield rows 20 to 29.
		/// </summary>
		DataSet IDbDriver.GetDataSet(IDbCommand cmd, int startIndex, int pageSize)
		{
			DataSet result = new DataSet();
			OleDbDataAdapter da = new OleDbDataAdapter(cmd as OleDbCommand);
			da.Fill(result, startIndex, pageSize, "table");
			return result;
		}
	}
}
