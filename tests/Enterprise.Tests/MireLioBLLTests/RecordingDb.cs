using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Quanerel.Core;

namespace Enterprise.Tests.MireLioBLLTests
{
    // A DbOpr that records each command instead of sending it, installed as BaseServ's provider
    // for one test (Dispose puts the old one back). Log holds "text | @p=v ..." per command and
    // BEGIN/COMMIT/ROLLBACK; Results gives each query its answer in turn (a DataSet, a DataTable,
    // a row count or a scalar); Out sets output parameters by name after a command.
    internal sealed class RecordingDb : DbOpr, IDbProvider, IDisposable
    {
        public readonly List<string> Log = new List<string>();
        public readonly Queue<object> Results = new Queue<object>();
        public readonly Dictionary<string, object> Out = new Dictionary<string, object>();
        private readonly IDbProvider _Old;

        public RecordingDb() : base("Data Source=127.0.0.1", "MIS")
        {
            _Old = BaseServ.DbProvider;
            BaseServ.DbProvider = this;
        }

        public DbOpr GetDb() { return this; }

        public void Dispose() { BaseServ.DbProvider = _Old; }

        public static DataTable Rows(string columns, params object[][] rows)
        {
            DataTable table = new DataTable();
            foreach (string c in columns.Split(','))
                table.Columns.Add(c);
            foreach (object[] r in rows)
                table.Rows.Add(r);
            return table;
        }

        public override void BeginTrans() { Log.Add("BEGIN"); }
        public override void CommitTrans() { Log.Add("COMMIT"); }
        public override void RollBackTrans() { Log.Add("ROLLBACK"); }

        protected override int ExecuteNonQuery(SqlCommand cmd)
        {
            object r = Record(cmd);
            return r is int ? (int)r : 1;
        }

        protected override object ExecuteScalar(SqlCommand cmd) { return Record(cmd); }

        protected override DataSet Fill(SqlCommand cmd)
        {
            object r = Record(cmd);
            if (r is DataSet)
                return (DataSet)r;
            DataSet ds = new DataSet();
            ds.Tables.Add(r is DataTable ? (DataTable)r : new DataTable());
            return ds;
        }

        private object Record(SqlCommand cmd)
        {
            StringBuilder sb = new StringBuilder(cmd.CommandText).Append(" |");
            foreach (SqlParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Input)
                    sb.Append(' ').Append(p.ParameterName).Append('=').Append(p.Value is DBNull ? "null" : Convert.ToString(p.Value));
                else if (Out.ContainsKey(p.ParameterName.TrimStart('@')))
                    p.Value = Out[p.ParameterName.TrimStart('@')];
            }
            Log.Add(sb.ToString());
            return Results.Count > 0 ? Results.Dequeue() : null;
        }
    }
}
