/*
 * Tests call Start first; it replaces Current, and Provider.CreateContext builds every context
 * over Current whatever database name is asked for. A test must therefore set Answer and
 * ProcParams on the returned instance before it calls business code. All three execute methods of
 * Command go through Run, which logs the command and asks Answer. Connection is also its own
 * transaction, so "begin", "commit" and "rollback" appear in Log between the statements. Rows and
 * Row build the DataTables that Answer returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LanteTec.Bll;
using LanteTec.Dal;
using PelmeRa.Bll;

namespace Enterprise.Tests.PelmeRaBllTests
{
    // Test double for the SQL Server behind PelmeRaBizGlobal (no server here). Start() makes the
    // web app's global and points its per-call data provider at this connection, which logs each
    // command ("text | @p=v"; procedures also list their output parameters) and the transaction
    // steps, and answers through Answer (a DataTable for a reader, a value for a scalar or the rows
    // a statement touched; null: an empty table, no value and 1). Readers holds every reader handed
    // out.
    internal class FakeSql : IDbDriver
    {
        /// <summary>
        /// Static, so every test uses the same slot; the test classes share one xUnit collection,
        /// which runs them one at a time.
        /// </summary>
        public static FakeSql Current;
        public readonly List<string> Log = new List<string>();
        /// <summary>
        /// The default answers null to every command, giving an empty table, a null scalar and 1
        /// affected row.
        /// </summary>
        public Func<IDbCommand, object> Answer = cmd => null;
        /// <summary>
        /// Keyed by procedure name (the CommandText); a name ending in " out" becomes an output
        /// parameter. A procedure with no entry makes DeriveParameters throw KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<string, string[]> ProcParams = new Dictionary<string, string[]>();
        public readonly List<IDataReader> Readers = new List<IDataReader>();

        public static FakeSql Start()
        {
            Current = new FakeSql();
            PelmeRaBizGlobal global = new PelmeRaBizGlobal();
            // GetField is called on BizGlobal because a private field is visible only through the
            // Type that declares it, not through a derived type.
            typeof(BizGlobal).GetField("_DaoProviderType", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(global, typeof(Provider));
            return Current;
        }

        /// <summary>
        /// Columns added by name alone are strings, so a value such as 1 is stored as "1". A row
        /// with more values than columns throws.
        /// </summary>
        public static DataTable Rows(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string c in columns.Split(',')) table.Columns.Add(c);
            foreach (object[] row in rows) table.Rows.Add(row);
            return table;
        }

        // One row for an entity select: every column the select names (its "as" aliases before
        // the first " from "), empty but for the given name/value pairs.
        public static DataTable Row(IDbCommand cmd, params string[] nameValues)
        {
            // Only a lowercase " from " is found; without one IndexOf gives -1 and Substring
            // throws. The comma appended below lets the last alias match as well: "select a.Id as
            // Id,b.Name as OperName from …" gives the columns Id and OperName.
            string list = cmd.CommandText.Substring(0, cmd.CommandText.IndexOf(" from "));
            DataTable table = new DataTable();
            foreach (Match m in Regex.Matches(list + ",", @"\bas (\w+)\s*,")) table.Columns.Add(m.Groups[1].Value);
            DataRow row = table.Rows.Add();
            // Values come in name/value pairs and the other columns stay DBNull. A name that is
            // not an alias, or an odd count of values, throws.
            for (int i = 0; i < nameValues.Length; i += 2) row[nameValues[i]] = nameValues[i + 1];
            return table;
        }

        private class Provider : DaoProvider
        {
            /// <summary>
            /// The name is ignored and null is passed as the second argument.
            /// </summary>
            protected override DbContext CreateContext(string dbName) { return new DbContext(Current, null); }
        }

        private object Run(IDbCommand cmd, object whenNull)
        {
            // Output parameters are left out, DBNull is logged as NULL and other values go through
            // Convert.ToString, e.g. "@Id=S1".
            string ps = string.Join(" ", cmd.Parameters.Cast<SqlParameter>().Where(p => p.Direction != ParameterDirection.Output)
                .Select(p => p.ParameterName + "=" + (p.Value == DBNull.Value ? "NULL" : Convert.ToString(p.Value))));
            Log.Add(cmd.CommandText.Trim() + (ps.Length > 0 ? " | " + ps : ""));
            // The command is logged before Answer runs, so when Answer throws to simulate a
            // database error the failed statement still shows in Log.
            return Answer(cmd) ?? whenNull;
        }

        void IDbDriver.DeriveParameters(IDbCommand cmd)
        {
            // Each entry is "name" or "name out".
            foreach (string p in ProcParams[cmd.CommandText])
            {
                bool output = p.EndsWith(" out");
                cmd.Parameters.Add(new SqlParameter(p.Split(' ')[0], null) { Direction = output ? ParameterDirection.Output : ParameterDirection.Input });
            }
        }
        DataSet IDbDriver.GetDataSet(IDbCommand cmd, int startIndex, int pageSize) { return null; }
        IDbConnection IDbDriver.CreateConnection(string connectionString) { return new Connection(this); }
        bool IDbDriver.UseParamName() { return true; }

        /// <summary>
        /// Open and Close only track State. BeginTransaction returns this same object, so Commit
        /// and Rollback below write to the same log.
        /// </summary>
        private class Connection : IDbConnection, IDbTransaction
        {
            private readonly FakeSql _Db;
            private ConnectionState _State = ConnectionState.Closed;
            public Connection(FakeSql db) { _Db = db; }
            public string ConnectionString { get; set; }
            public int ConnectionTimeout { get { return 0; } }
            public string Database { get { return ""; } }
            public ConnectionState State { get { return _State; } }
            public IDbTransaction BeginTransaction() { _Db.Log.Add("begin"); return this; }
            public IDbTransaction BeginTransaction(IsolationLevel il) { return BeginTransaction(); }
            public void ChangeDatabase(string databaseName) { }
            public void Open() { _State = ConnectionState.Open; }
            public void Close() { _State = ConnectionState.Closed; }
            public IDbCommand CreateCommand() { return new Command(_Db); }
            public void Dispose() { }
            IDbConnection IDbTransaction.Connection { get { return this; } }
            IsolationLevel IDbTransaction.IsolationLevel { get { return IsolationLevel.ReadCommitted; } }
            void IDbTransaction.Commit() { _Db.Log.Add("commit"); }
            void IDbTransaction.Rollback() { _Db.Log.Add("rollback"); }
        }

        private class Command : IDbCommand
        {
            private readonly FakeSql _Db;
            /// <summary>
            /// A real SqlCommand supplies a SqlParameterCollection, which is why Run and the tests
            /// can cast the parameters to SqlParameter.
            /// </summary>
            private readonly SqlCommand _Holder = new SqlCommand();
            public Command(FakeSql db) { _Db = db; }
            public string CommandText { get; set; }
            public int CommandTimeout { get; set; }
            public CommandType CommandType { get; set; }
            public IDbConnection Connection { get; set; }
            public IDataParameterCollection Parameters { get { return _Holder.Parameters; } }
            public IDbTransaction Transaction { get; set; }
            public UpdateRowSource UpdatedRowSource { get; set; }
            public void Cancel() { }
            public IDbDataParameter CreateParameter() { return new SqlParameter(); }
            /// <summary>
            /// A non-numeric answer makes Convert.ToInt32 throw.
            /// </summary>
            public int ExecuteNonQuery() { return Convert.ToInt32(_Db.Run(this, 1)); }
            public IDataReader ExecuteReader()
            {
                // An answer that is not a DataTable throws InvalidCastException; each reader is
                // kept so tests can check that it was closed.
                IDataReader reader = ((DataTable)_Db.Run(this, new DataTable())).CreateDataReader();
                _Db.Readers.Add(reader);
                return reader;
            }
            public IDataReader ExecuteReader(CommandBehavior behavior) { return ExecuteReader(); }
            public object ExecuteScalar() { return _Db.Run(this, null); }
            public void Prepare() { }
            public void Dispose() { }
        }
    }
}
