using System;
using System.Data;
using System.IO;
using MiraRen;
using Xunit;

namespace Enterprise.Tests.PosLocalDbTests
{
    /// <summary>
    /// The POS DAOs take their database file names from appSettings, which the shared test
    /// config does not hold, and keep them in static fields. So each test body runs in an app
    /// domain of its own whose config names the test databases, and hands back what it found.
    /// </summary>
    [CollectionDefinition("PosLocalDb", DisableParallelization = true)]
    public class PosLocalDbCollection
    {
    }

    internal static class PosLocalDb
    {
        public static object[] Run(CrossAppDomainDelegate body, params object[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string config = Path.Combine(dir, "PosLocalDb.config");
            File.WriteAllText(config, "<configuration><appSettings>"
                + "<add key=\"SQLiteDatabase\" value=\"PosTest_Data.db\" />"
                + "<add key=\"SQLiteDataSales\" value=\"PosTest_BravoVo_Data_Sales.db\" />"
                // Present, so upgrade V10.2017.06.12.01 leaves the runner's own .config alone.
                + "<add key=\"DeleteDataDate\" value=\"2016-01-01\" />"
                + "</appSettings></configuration>");
            AppDomain domain = AppDomain.CreateDomain("PosLocalDb", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = config });
            try
            {
                domain.SetData("args", args);
                domain.DoCallBack(body);
                return (object[])domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static object Arg(int index)
        {
            return ((object[])AppDomain.CurrentDomain.GetData("args"))[index];
        }

        public static void Result(params object[] values)
        {
            AppDomain.CurrentDomain.SetData("result", values);
        }
    }

    /// <summary>
    /// Rows of the local databases that LocalDatabase does not reach, through the DAOs' own base class.
    /// </summary>
    internal class PosDb : SQLiteHelper
    {
        public static object Base(string sql)
        {
            return ExecuteScalar_Base(sql);
        }

        public static object Sale(string sql)
        {
            CreateConnectionString_Sale();
            return ExecuteScalar_Sale(sql);
        }

        public static void SaleRun(string sql)
        {
            ExecuteNonQuery_Sale(sql);
        }

        public static DataTable SaleRows(string sql)
        {
            return ExecuteDataTable_Sale(sql);
        }
    }
}
