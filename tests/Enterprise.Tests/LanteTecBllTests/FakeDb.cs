/*
 * FakeDb acts as the IDbDriver for DbContext: NewContext builds a context on it, each connection
 * it creates hands out FakeCommands, and every command execution goes through Run, which logs,
 * fills output parameters and dequeues the next result. All state lives on the FakeDb instance and
 * is shared by every connection and command it produced, so tests queue Results and set ProcParams
 * and Outputs before calling the context, and read Log and LastReader afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;

namespace Enterprise.Tests.LanteTecBllTests
{
    // Test double for the SQL Server behind DbContext (no server here): the driver hands out a
    // connection whose commands write their SQL and parameters to Log and answer from Results, in
    // order (a DataTable for a reader, any value for a scalar). With Results used up, a reader is
    // empty, a scalar is 0 and a non-query touches one row. A procedure takes its parameters from
    // ProcParams ("@Name", "@Name out", "@Name ret") and gets its outputs from Outputs once run;
    // transaction steps are logged too.
    internal class FakeDb : IDbDriver
    {
        public readonly List<string> Log = new List<string>();
        /// <summary>
        /// One item is taken per command execution, whatever the command kind; a string queued
        /// where a reader runs fails the DataTable cast in ExecuteReader.
        /// </summary>
        public readonly Queue<object> Results = new Queue<object>();
        /// <summary>
        /// Keyed by the procedure name as it appears in CommandText; DeriveParameters throws
        /// KeyNotFoundException for a procedure not listed.
        /// </summary>
        public readonly Dictionary<string, string[]> ProcParams = new Dictionary<string, string[]>();
        /// <summary>
        /// Keyed by the full parameter name including '@'; applied only to parameters whose
        /// direction is not Input.
        /// </summary>
        public readonly Dictionary<string, object> Outputs = new Dictionary<string, object>();
        /// <summary>
        /// The last reader ExecuteReader created, kept so a test can check it was closed.
        /// </summary>
        public IDataReader LastReader;

        public DbContext NewContext()
        {
            return new DbContext(this, null);
        }

        /// <summary>
        /// Builds string-typed columns from a comma-separated header, e.g. Rows("Id", new object[]
        /// { "01" }, new object[] { "02" }) gives one column and two rows; names are not trimmed,
        /// so the header needs no spaces after commas.
        /// </summary>
        public static DataTable Rows(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string c in columns.Split(','))
            {
                table.Columns.Add(c);
            }
            foreach (object[] row in rows)
            {
                // DataRowCollection.Add throws if a row has more values than there are columns.
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// whenEmpty is the answer once Results is empty: 1 for a non-query, 0 for a scalar, an
        /// empty DataTable for a reader.
        /// </summary>
        internal object Run(IDbCommand cmd, object whenEmpty)
        {
            // Parameters print as name=value in collection order, DBNull as 'NULL'; the
            // SqlParameter cast holds because the collection comes from a SqlCommand.
            string ps = string.Join(" ", cmd.Parameters.Cast<SqlParameter>()
                .Select(p => p.ParameterName + "=" + (p.Value == DBNull.Value ? "NULL" : Convert.ToString(p.Value))));
            // Logging comes before outputs are filled, so output parameters show the value they
            // were sent with.
            Log.Add(cmd.CommandText + (ps.Length > 0 ? " | " + ps : ""));
            foreach (SqlParameter p in cmd.Parameters)
            {
                // Output, InputOutput and ReturnValue parameters all qualify; one absent from
                // Outputs keeps its sent value.
                if (p.Direction != ParameterDirection.Input && Outputs.ContainsKey(p.ParameterName)) p.Value = Outputs[p.ParameterName];
            }
            return Results.Count > 0 ? Results.Dequeue() : whenEmpty;
        }

        void IDbDriver.DeriveParameters(IDbCommand cmd)
        {
            foreach (string p in ProcParams[cmd.CommandText])
            {
                string[] parts = p.Split(' ');
                // A bare name is Input, 'out' gives InputOutput, and any other second word gives
                // ReturnValue; e.g. '@TotalSize out' adds @TotalSize as InputOutput.
                cmd.Parameters.Add(new SqlParameter(parts[0], null) { Direction = parts.Length == 1 ? ParameterDirection.Input
                    : parts[1] == "out" ? ParameterDirection.InputOutput : ParameterDirection.ReturnValue });
            }
        }
        /// <summary>
        /// Paging is not simulated; callers get null.
        /// </summary>
        DataSet IDbDriver.GetDataSet(IDbCommand cmd, int startIndex, int pageSize) { return null; }
        /// <summary>
        /// Each call makes a new connection, but all of them share this FakeDb's log, results and
        /// outputs.
        /// </summary>
        IDbConnection IDbDriver.CreateConnection(string connectionString) { return new FakeConnection(this); }
        bool IDbDriver.UseParamName() { return true; }

        /// <summary>
        /// The connection is its own transaction: BeginTransaction logs 'begin' and returns this,
        /// and Commit and Rollback only log.
        /// </summary>
        private class FakeConnection : IDbConnection, IDbTransaction
        {
            private readonly FakeDb _Db;
            private ConnectionState _State = ConnectionState.Closed;
            public FakeConnection(FakeDb db) { _Db = db; }
            public string ConnectionString { get; set; }
            public int ConnectionTimeout { get { return 0; } }
            public string Database { get { return ""; } }
            public ConnectionState State { get { return _State; } }
            public IDbTransaction BeginTransaction() { _Db.Log.Add("begin"); return this; }
            public IDbTransaction BeginTransaction(IsolationLevel il) { return BeginTransaction(); }
            public void ChangeDatabase(string databaseName) { }
            /// <summary>
            /// Open and Close only change State, the one thing callers can observe of the
            /// connection.
            /// </summary>
            public void Open() { _State = ConnectionState.Open; }
            public void Close() { _State = ConnectionState.Closed; }
            public IDbCommand CreateCommand() { return new FakeCommand(_Db); }
            public void Dispose() { }
            IDbConnection IDbTransaction.Connection { get { return this; } }
            IsolationLevel IDbTransaction.IsolationLevel { get { return IsolationLevel.ReadCommitted; } }
            void IDbTransaction.Commit() { _Db.Log.Add("commit"); }
            void IDbTransaction.Rollback() { _Db.Log.Add("rollback"); }
        }

        private class FakeCommand : IDbCommand
        {
            private readonly FakeDb _Db;
            /// <summary>
            /// A SqlCommand that is never run; it only supplies a SqlParameterCollection, which
            /// keeps every parameter a SqlParameter for Run's cast.
            /// </summary>
            private readonly SqlCommand _Holder = new SqlCommand();
            public FakeCommand(FakeDb db) { _Db = db; }
            public string CommandText { get; set; }
            public int CommandTimeout { get; set; }
            public CommandType CommandType { get; set; }
            public IDbConnection Connection { get; set; }
            public IDataParameterCollection Parameters { get { return _Holder.Parameters; } }
            public IDbTransaction Transaction { get; set; }
            public UpdateRowSource UpdatedRowSource { get; set; }
            public void Cancel() { }
            /// <summary>
            /// Returns a SqlParameter so parameters made through the interface fit the SqlCommand's
            /// collection.
            /// </summary>
            public IDbDataParameter CreateParameter() { return new SqlParameter(); }
            /// <summary>
            /// Convert.ToInt32 accepts a queued int or numeric string as the affected-row count.
            /// </summary>
            public int ExecuteNonQuery() { return Convert.ToInt32(_Db.Run(this, 1)); }
            /// <summary>
            /// The dequeued item is cast to DataTable and read through CreateDataReader, and the
            /// reader is kept in LastReader.
            /// </summary>
            public IDataReader ExecuteReader() { return _Db.LastReader = ((DataTable)_Db.Run(this, new DataTable())).CreateDataReader(); }
            /// <summary>
            /// Behavior flags such as CloseConnection are ignored.
            /// </summary>
            public IDataReader ExecuteReader(CommandBehavior behavior) { return ExecuteReader(); }
            public object ExecuteScalar() { return _Db.Run(this, 0); }
            public void Prepare() { }
            public void Dispose() { }
        }
    }
}
