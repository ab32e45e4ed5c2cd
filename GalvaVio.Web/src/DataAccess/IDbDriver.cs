/*
 * Declares what a database backend supplies: connections, parameter discovery for commands, paged
 * data set retrieval and whether parameters are named.
 */
using System.Data;
using System.Data.Common;

using VellaVio.Web;

namespace GalvaVio.Web.DataAccess
{
    public interface IDbDriver
    {
        void DeriveParameters(IDbCommand cmd);
        DataSet GetDataSet(IDbCommand cmd, int startIndex, int pageSize);
        IDbConnection CreateConnection(string connectionString);
        bool UseParamName();
    }
}
