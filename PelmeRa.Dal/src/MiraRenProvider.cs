/*
 * A DaoProvider that creates DbContext instances on a SqlServerDbDriver for a given database name.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
namespace PelmeRa.Dal
{
    public class MiraRenProvider : DaoProvider
    {
        protected override DbContext CreateContext(string dbName)
        {
            var driver = new SqlServerDbDriver();

            var context =new DbContext(driver, dbName);

            // When the context has no connection for dbName, a fixed connection string is applied.
            // It enables MultipleActiveResultSets so several readers can stay open on one
            // connection.
            if (!context.HasConnection)
            {
                string connectionString = "server=dbserver.example;uid =sa;pwd={ENCRYPTED_PASSWORD_PLACEHOLDER};database=shop_db;MultipleActiveResultSets=true";
                context.SetConnection(connectionString);
            }

            return context;
        }
    }
}
