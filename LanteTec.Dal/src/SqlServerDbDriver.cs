/*
 * Implements IDbDriver for SQL Server through SqlClient. Parameters are derived from the server,
 * connections are SqlConnection, and UseParamName reports true.
 */
using System.Data;
using System.Data.SqlClient;


namespace LanteTec.Dal
{
    public class SqlServerDbDriver : IDbDriver 
    {
        #region IDbDriver 成员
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
        System.Data.DataSet IDbDriver.GetDataSet(IDbCommand cmd, int startIndex, int pageSize)
        {
            // No DataSet is built here; the method returns null.
            return null;
        }
        #endregion
    }
}
