/*
 * Implements IDbDriver for OLE DB. Parameters are derived with OleDbCommandBuilder and connections
 * are OleDbConnection. UseParamName reports false. Paging fills a DataSet table named "table" with
 * pageSize records after skipping startIndex.
 */
using System.Data;
using System.Data.OleDb;

namespace LanteTec.Dal
{
    public class OleDbDriver : IDbDriver
    {
        #region IDbDriver 成员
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
        DataSet IDbDriver.GetDataSet(IDbCommand cmd, int startIndex, int pageSize)
        {
            DataSet result=new DataSet();
            OleDbDataAdapter dataAda=new OleDbDataAdapter(cmd as OleDbCommand);
            dataAda.Fill(result, startIndex, pageSize, "table");
            return result;
        }
        #endregion
    }
}
