// Stand-in for System.Data.SQLite's SQLiteCommand, SQLiteParameter and SQLiteParameterCollection:
// the parameters are kept here and copied into a Mono.Data.Sqlite command when it runs.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private readonly SQLiteParameterCollection parameters = new SQLiteParameterCollection();
        private SQLiteConnection connection;
        private SQLiteTransaction transaction;

        public SQLiteCommand() { }

        public SQLiteCommand(SQLiteConnection connection)
        {
            this.connection = connection;
        }

        public SQLiteCommand(string commandText, SQLiteConnection connection) : this(connection)
        {
            CommandText = commandText;
        }

        public override string CommandText { get { return inner.CommandText; } set { inner.CommandText = value; } }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
        public new SQLiteConnection Connection { get { return connection; } set { connection = value; } }
        protected override DbConnection DbConnection { get { return connection; } set { connection = (SQLiteConnection)value; } }
        public new SQLiteTransaction Transaction { get { return transaction; } set { transaction = value; } }
        protected override DbTransaction DbTransaction { get { return transaction; } set { transaction = (SQLiteTransaction)value; } }
        public new SQLiteParameterCollection Parameters { get { return parameters; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

        public override void Cancel() { inner.Cancel(); }
        public override void Prepare() { Bind().Prepare(); }
        protected override DbParameter CreateDbParameter() { return new SQLiteParameter(); }

        public override int ExecuteNonQuery() { return Bind().ExecuteNonQuery(); }
        public override object ExecuteScalar() { return Bind().ExecuteScalar(); }
        public new SQLiteDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
        public new SQLiteDataReader ExecuteReader(CommandBehavior behavior) { return new SQLiteDataReader(Bind().ExecuteReader(behavior)); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(behavior); }

        /// <summary>Hands connection, transaction and parameters on to the Mono command.</summary>
        private SqliteCommand Bind()
        {
            inner.Connection = connection == null ? null : connection.Inner;
            inner.Transaction = transaction == null ? null : transaction.Inner;
            inner.Parameters.Clear();
            foreach (SQLiteParameter p in parameters)
            {
                SqliteParameter mp = new SqliteParameter(p.ParameterName, p.Value);
                if (p.DbTypeSet) mp.DbType = p.DbType;
                mp.Direction = p.Direction;
                inner.Parameters.Add(mp);
            }
            return inner;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SQLiteParameter : DbParameter
    {
        private DbType dbType = DbType.String;
        internal bool DbTypeSet;

        public SQLiteParameter() { }

        public SQLiteParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SQLiteParameter(string parameterName, DbType dbType)
        {
            ParameterName = parameterName;
            DbType = dbType;
        }

        public override DbType DbType { get { return dbType; } set { dbType = value; DbTypeSet = true; } }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override int Size { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { dbType = DbType.String; DbTypeSet = false; }
    }

    public sealed class SQLiteParameterCollection : DbParameterCollection
    {
        private readonly List<SQLiteParameter> items = new List<SQLiteParameter>();

        public override int Count { get { return items.Count; } }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override object SyncRoot { get { return items; } }

        public override int Add(object value) { items.Add((SQLiteParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains((SQLiteParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf((SQLiteParameter)value); }
        public override int IndexOf(string parameterName) { return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)); }
        public override void Insert(int index, object value) { items.Insert(index, (SQLiteParameter)value); }
        public override void Remove(object value) { items.Remove((SQLiteParameter)value); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = (SQLiteParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (SQLiteParameter)value; }
    }
}
