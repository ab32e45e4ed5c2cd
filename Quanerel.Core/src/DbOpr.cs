using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Quanerel.Core
{
    /// <summary>
    /// 数据库操作对象：one SQL Server connection (System.Data.SqlClient), opened on first use and
    /// kept until Clear, with an optional transaction and a parameter list.
    /// Parameters added with Add*P stay until ClearParameters and go with every command, so
    /// output values can be read with GetOutPValue after the command ran. A name without "@"
    /// gets one: AddStrP("Id", ...) is "@Id".
    /// GetDateSet, GetDateSetBySql and ExecByOracle run a stored procedure; Exec, GetScalar,
    /// GetTable, GetRow(s), GetReader and GetDateSetByText run SQL text.
    /// </summary>
    public class DbOpr
    {
        private readonly string connString;
        private SqlConnection conn;
        private SqlTransaction trans;
        private readonly List<SqlParameter> parameters = new List<SqlParameter>();

        /// <param name="connString">SQL Server connection string.</param>
        /// <param name="kind">The database kind named by the Kind setting (e.g. "MIS"); each kind is
        /// a SQL Server database here, reached through SqlClient.</param>
        public DbOpr(string connString, string kind)
        {
            this.connString = connString;
        }

        #region 参数

        public void ClearParameters()
        {
            parameters.Clear();
        }

        public void AddStrP(string name, object value)
        {
            AddP(name, SqlDbType.NVarChar, value == null ? null : Convert.ToString(value), ParameterDirection.Input, -1);
        }

        public void AddFloatP(string name, double value)
        {
            AddP(name, SqlDbType.Float, value, ParameterDirection.Input, 0);
        }

        public void AddIntP(string name, int value)
        {
            AddP(name, SqlDbType.Int, value, ParameterDirection.Input, 0);
        }

        public void AddDateP(string name, DateTime value)
        {
            AddP(name, SqlDbType.DateTime, value, ParameterDirection.Input, 0);
        }

        public void AddXMLP(string name, string value)
        {
            AddP(name, SqlDbType.Xml, value, ParameterDirection.Input, -1);
        }

        public void AddPBlob(string name, byte[] value)
        {
            AddP(name, SqlDbType.VarBinary, value, ParameterDirection.Input, -1);
        }

        public void AddStrPOut(string name)
        {
            AddP(name, SqlDbType.NVarChar, null, ParameterDirection.Output, 4000);
        }

        public void AddIntPOut(string name)
        {
            AddP(name, SqlDbType.Int, null, ParameterDirection.Output, 0);
        }

        public void AddDatePOut(string name)
        {
            AddP(name, SqlDbType.DateTime, null, ParameterDirection.Output, 0);
        }

        public void AddXMLPOut(string name)
        {
            AddP(name, SqlDbType.Xml, null, ParameterDirection.Output, -1);
        }

        /// <summary>
        /// Value of the parameter named name (with or without "@"), DBNull when the database set
        /// none. A name that was never added throws.
        /// </summary>
        public object GetOutPValue(string name)
        {
            SqlParameter p = FindP(name);
            if (p == null)
            {
                throw new ArgumentException("DbOpr has no parameter " + ParamName(name), "name");
            }

            return p.Value;
        }

        private void AddP(string name, SqlDbType type, object value, ParameterDirection direction, int size)
        {
            SqlParameter p = new SqlParameter(ParamName(name), type);
            if (size != 0)
            {
                p.Size = size;
            }

            p.Direction = direction;
            p.Value = value ?? DBNull.Value;
            SqlParameter old = FindP(name);
            if (old != null)
            {
                parameters.Remove(old);
            }

            parameters.Add(p);
        }

        private SqlParameter FindP(string name)
        {
            string pName = ParamName(name);
            return parameters.Find(p => string.Equals(p.ParameterName, pName, StringComparison.OrdinalIgnoreCase));
        }

        private static string ParamName(string name)
        {
            return name.StartsWith("@") ? name : "@" + name;
        }

        #endregion

        #region 连接和事务

        private SqlConnection Connection
        {
            get
            {
                if (conn == null)
                {
                    conn = new SqlConnection(connString);
                }

                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                return conn;
            }
        }

        public virtual void BeginTrans()
        {
            trans = Connection.BeginTransaction();
        }

        public virtual void CommitTrans()
        {
            if (trans != null)
            {
                trans.Commit();
                trans = null;
            }
        }

        public virtual void RollBackTrans()
        {
            if (trans != null)
            {
                trans.Rollback();
                trans = null;
            }
        }

        /// <summary>
        /// Ends the object's work for the request: rolls back an open transaction, clears the
        /// parameters and closes the connection.
        /// </summary>
        public void Clear()
        {
            try
            {
                RollBackTrans();
            }
            finally
            {
                trans = null;
                parameters.Clear();
                if (conn != null)
                {
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        private SqlCommand NewCommand(string text, CommandType type, IEnumerable<SqlParameter> ps)
        {
            SqlCommand cmd = new SqlCommand(text);
            cmd.CommandType = type;
            foreach (SqlParameter p in ps)
            {
                cmd.Parameters.Add(p);
            }

            return cmd;
        }

        /// <summary>
        /// Runs cmd through action, then gives the parameters back so that they can go with the
        /// next command (a SqlParameter belongs to one command at a time).
        /// </summary>
        private T Run<T>(SqlCommand cmd, Func<SqlCommand, T> action)
        {
            try
            {
                return action(cmd);
            }
            finally
            {
                cmd.Parameters.Clear();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// The three ways a command reaches the server: each opens the connection and joins the
        /// transaction first. A DbOpr that records its commands (tests) overrides them.
        /// </summary>
        protected virtual int ExecuteNonQuery(SqlCommand cmd)
        {
            return Attach(cmd).ExecuteNonQuery();
        }

        protected virtual object ExecuteScalar(SqlCommand cmd)
        {
            return Attach(cmd).ExecuteScalar();
        }

        protected virtual DataSet Fill(SqlCommand cmd)
        {
            Attach(cmd);
            DataSet ds = new DataSet();
            using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
            {
                adapter.Fill(ds);
            }

            return ds;
        }

        private SqlCommand Attach(SqlCommand cmd)
        {
            cmd.Connection = Connection;
            cmd.Transaction = trans;
            return cmd;
        }

        #endregion

        #region 执行

        /// <summary>执行SQL语句，返回影响的行数。</summary>
        public int Exec(string sql)
        {
            return Run(NewCommand(sql, CommandType.Text, parameters), ExecuteNonQuery);
        }

        /// <summary>执行SQL语句，timeout 为超时秒数。</summary>
        public int Exec(string sql, int timeout)
        {
            SqlCommand cmd = NewCommand(sql, CommandType.Text, parameters);
            cmd.CommandTimeout = timeout;
            return Run(cmd, ExecuteNonQuery);
        }

        /// <summary>执行存储过程（参数为当前参数表），返回影响的行数。</summary>
        public int ExecByOracle(string procName)
        {
            return Run(NewCommand(procName, CommandType.StoredProcedure, parameters), ExecuteNonQuery);
        }

        public object GetScalar(string sql)
        {
            return Run(NewCommand(sql, CommandType.Text, parameters), ExecuteScalar);
        }

        public DataTable GetTable(string sql)
        {
            DataSet ds = Run(NewCommand(sql, CommandType.Text, parameters), Fill);
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        /// <summary>第一行；没有行时返回 null。</summary>
        public DataRow GetRow(string sql)
        {
            DataTable table = GetTable(sql);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        public DataRowCollection GetRows(string sql)
        {
            return GetTable(sql).Rows;
        }

        /// <summary>The reader must be closed before the next command runs on this object.</summary>
        public IDataReader GetReader(string sql)
        {
            SqlCommand cmd = NewCommand(sql, CommandType.Text, parameters);
            IDataReader reader = Attach(cmd).ExecuteReader();
            cmd.Parameters.Clear();
            return reader;
        }

        public DataSet GetDateSetByText(string sql)
        {
            return Run(NewCommand(sql, CommandType.Text, parameters), Fill);
        }

        /// <summary>执行存储过程（参数为当前参数表），返回其结果集。</summary>
        public DataSet GetDateSet(string procName)
        {
            return Run(NewCommand(procName, CommandType.StoredProcedure, parameters), Fill);
        }

        /// <summary>The same as GetDateSet: procName names a stored procedure.</summary>
        public DataSet GetDateSetBySql(string procName)
        {
            return GetDateSet(procName);
        }

        /// <summary>
        /// 执行存储过程，参数取自 ht（参数名 → 值），不用也不改当前参数表。
        /// </summary>
        public DataSet GetDataSet(Hashtable ht, string procName)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            foreach (DictionaryEntry each in ht)
            {
                ps.Add(new SqlParameter(ParamName(Convert.ToString(each.Key)), each.Value ?? DBNull.Value));
            }

            return Run(NewCommand(procName, CommandType.StoredProcedure, ps), Fill);
        }

        #endregion
    }
}
