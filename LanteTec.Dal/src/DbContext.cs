/*
 * Wraps one database connection that an IDbDriver creates, and runs text SQL, stored procedures
 * and transactions on it. The constructor takes a connection string from app settings and passes
 * it to BaseUtil.ReplaceDbNameInConnStr together with a database name from the web session. It
 * then runs the result through FileOperUtil.DecryConnString, and SetConnection decrypts braced
 * segments before the driver builds the connection. Open must be called before any command runs.
 * Each command created here is enlisted in the transaction held in the shared _ActiveTrans field.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;
using System.Configuration;
using System.Web;
using System.Text.RegularExpressions;
using System;

namespace LanteTec.Dal
{
    public class DbContext
    {
        private IDbDriver _Driver;
        private IDbConnection _Connection;
        /// <summary>
        /// Seconds used as CommandTimeout by the text and most procedure commands; SetTimeout(0)
        /// leaves the provider's default in place, while ExecProc always uses 600.
        /// </summary>
        private int _Timeout=600; //超时的时间须放大
        /// <summary>
        /// Null until BeginTrans; CommitTrans and RollbackTrans do not clear it, so later commands
        /// still receive this object until the next BeginTrans replaces it.
        /// </summary>
        IDbTransaction _ActiveTrans;
        public DbContext(IDbDriver driver, string dbName)
        {
            _Driver = driver;
            string cnString = string.Empty;
            // An empty dbName selects the ConnectionString setting; otherwise dbName itself is
            // used as the app-setting key.
            if (string.IsNullOrEmpty(dbName))
                cnString = BaseUtil.VarToStr(ConfigurationManager.AppSettings["ConnectionString"]);
            else
                cnString = BaseUtil.VarToStr(ConfigurationManager.AppSettings[dbName]);

            // HttpContext.Current is null outside a web request and Session can be null; in both
            // cases an empty database name is passed on.
            HttpContext cc = HttpContext.Current;
            if (cnString!=null)
            {
                string dbNameInSession = BaseUtil.VarToStr(cc == null || cc.Session == null ? "" : cc.Session["CUST_DB_NAME"]);
                string dbNameString = BaseUtil.ReplaceDbNameInConnStr(cnString, dbNameInSession);

                // The second argument is true only when the session supplied a database name.
                dbNameString = FileOperUtil.DecryConnString(dbNameString, !string.IsNullOrEmpty(dbNameInSession));

                SetConnection(dbNameString);
            }
        }
        #region private methods
        /// <summary>
        /// Builds a text command on the shared connection and transaction; parameters are used as
        /// given, and no placeholder replacement happens here.
        /// </summary>
        private IDbCommand PrepareCommand(string sql, params SqlParameter[] parameters)
        {
            IDbCommand cmd = _Connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = _ActiveTrans;
            if (_Timeout !=0)
            {
                cmd.CommandTimeout = _Timeout;
            }
            if (parameters != null)
            {
                foreach (IDbDataParameter p in parameters)
                {
                    if ((p.Direction == ParameterDirection.InputOutput) || (p.Direction == ParameterDirection.Input))
                    {
                        // A parameter whose Value is null counts as not supplied in ADO.NET, so
                        // input values are turned into DBNull.Value to send SQL NULL.
                        if (p.Value == null)
                            p.Value = DBNull.Value;
                    }
                    // A SqlParameter can sit in only one parameter collection at a time, which is
                    // why callers that reuse an array clear the command's Parameters after running
                    // it.
                    cmd.Parameters.Add(p);
                }
            }
            return cmd;
        }
        #endregion

        /// <summary>
        /// 是否有连接
        /// </summary>
        public bool HasConnection
        {
            get
            {
                return _Connection != null;
            }
        }

        /// <summary>
        /// 对连接进行解密。
        /// </summary>
        /// <param name="conntStr"></param>
        /// <returns></returns>
        public string DecryptConnString(string connStr)
        {
            // Each brace-enclosed run without whitespace is replaced by the decryption of the text
            // inside the braces; a string without braces comes back unchanged, and null or empty
            // gives "".
            if (string.IsNullOrEmpty(connStr))
                return "";
            Regex reg = new Regex("{[\\S]*?}", RegexOptions.None);
            //判断连接串是否是加密的，如果是则解密后赋值给连接。
            connStr = reg.Replace(connStr, new MatchEvaluator((Match m) =>
            {
                return StreamUtil.Decrypt(m.Value.Substring(1, m.Value.Length - 2), "YOUR_KEY");
            }));
            return connStr;
        }


        /// <summary>
        /// 设置数据连接。
        /// </summary>
        /// <param name="connString"></param>
        public void SetConnection(string connectionString)
        {
            // Same brace decryption as DecryptConnString, but with no empty check: a null string
            // throws in Regex.Replace.
            Regex reg = new Regex("{[\\S]*?}", RegexOptions.None);
            //判断连接串是否是加密的，如果是则解密后赋值给连接。
            connectionString = reg.Replace(connectionString, new MatchEvaluator((Match m) =>
            {
                return StreamUtil.Decrypt(m.Value.Substring(1, m.Value.Length - 2), "YOUR_KEY");
            }));
            // The connection is only created here; Open must still be called.
            _Connection = _Driver.CreateConnection(connectionString);
        }

        /// <summary>
        /// 打开数据库连接。
        /// </summary>
        public void Open()
        {
            _Connection.Open();
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void Close()
        {
            _Connection.Close();
        }

        /// <summary>
        /// 是否已经打开了连接
        /// </summary>
        public bool Connected
        {
            get
            {
                // Throws a NullReferenceException if no connection was created; HasConnection
                // checks for that case.
                return (_Connection.State == ConnectionState.Open);
            }
        }

        /// <summary>
        /// 获取连接对象
        /// </summary>
        public IDbConnection Connection
        {
            get
            {
                return _Connection;
            }
        }

        public void SetTimeout(int value)
        {
            _Timeout = value;
        }

        /// <summary>
        /// 开始事务
        /// </summary>
        public void BeginTrans()
        {
            // The connection must already be open; the new transaction replaces any earlier one in
            // the shared field.
            _ActiveTrans=_Connection.BeginTransaction();
        }

        /// <summary>
        /// 提交事务
        /// </summary>
        public void CommitTrans()
        {
            _ActiveTrans.Commit();
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public void RollbackTrans()
        {
            _ActiveTrans.Rollback();
        }

        /// <summary>
        /// legend:作为访问中心，尽量不要依赖硬编码字符串常量，必要时为硬编码常量定义常量。
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public IDataReader GetRecordReader(string sql, params SqlParameter[] parameters)
        {
            // Only the exact placeholders {where}, {WHERE} and {from} become keywords; the
            // returned reader belongs to the caller, who must close it to free the connection.
            sql = sql.Replace("{where}", "where").Replace("{WHERE}", "where").Replace("{from}", "from");
            return PrepareCommand(sql, parameters).ExecuteReader();
        }
        public IDataReader GetRecordReader(SqlTable table)
        {
            return GetRecordReader(table.Sql, table.Parameters);
        }
        /// <summary>
        /// 使用数据库连接获取一个 BLOB 数据的读取实例
        /// 读取后请立刻关闭数据流，否则在此处的连接资源将会被长时间占用
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public DbBlobReader GetBlobReader(string sql, params SqlParameter[] parameters)
        {
            // The command is not executed until the DbBlobReader first reads from it.
            return new DbBlobReader(PrepareCommand(sql, parameters));
        }

        /// <summary>
        /// 执行指定的sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int Execute(string sql, params SqlParameter[] parameters)
        {
            // Empty SQL text returns 0 without running a command.
            if(BaseUtil.VarToStr(sql).Length > 0)
                return PrepareCommand(sql, parameters).ExecuteNonQuery();
            else
                return 0;
        }
        /// <summary>
        /// 执行指定的sql队列
        /// </summary>
        /// <param name="sqlList"></param>
        /// <returns></returns>
        public int Execute(List<string> sqlList, params SqlParameter[] parameters)
        {
            //计算成功的数据
            int result=0;
            IDbCommand cmd = _Connection.CreateCommand();
            // Starts its own transaction in the shared field, so calling this while another
            // BeginTrans is pending replaces that transaction.
            BeginTrans();
            cmd.Transaction=_ActiveTrans;
            try
            {
                // The same parameter array goes to each statement in turn, and clearing after each
                // run frees the parameters for the next command.
                if (parameters == null) parameters = new SqlParameter[0];
                foreach (string strSql in sqlList)
                {
                    IDbCommand stmtCmd = PrepareCommand(strSql, parameters);
                    stmtCmd.ExecuteNonQuery();
                    stmtCmd.Parameters.Clear();
                    result++;
                }
                CommitTrans();
            }
            catch
            {
                // Any failing statement rolls back all of them and returns 0 without rethrowing;
                // for example, three statements with the second failing give 0, so only a result
                // equal to sqlList.Count means success.
                RollbackTrans();
                result = 0;
            }
            return result;
        }
        public object GetScalar(string sql, params SqlParameter[] parameters)
        {
            if (parameters == null) parameters = new SqlParameter[0];
            sql = sql.Replace("{where}", "where").Replace("{WHERE}", "where").Replace("{from}", "from");
            IDbCommand cmd = PrepareCommand(sql, parameters);
            object result = cmd.ExecuteScalar();
            // Clearing detaches the parameters so the caller can pass the same objects to another
            // command.
            cmd.Parameters.Clear();
            return result;
        }
        public object[] GetArray(string sql, params SqlParameter[] parameters)
        {
            // The reader is closed before returning so the connection is free for the next command.
            IDataReader recordReader = GetRecordReader(sql, parameters);
            List<object> result = new List<object>();
            try
            {
                while (recordReader.Read())
                {
                    result.Add(recordReader[0]);
                }
            }
            finally
            {
                recordReader.Close();
            }
            return result.ToArray();
        }
        public object[] GetArray(SqlTable table)
        {
            return GetArray(table.Sql, table.Parameters);
        }

        /// <summary>
        /// 执行存贮过程
        /// </summary>
        /// <param name="proc"></param>
        public void ExecProc(StoredProc proc)
        {

            IDbCommand cmd = _Connection.CreateCommand();
            // A fixed timeout that ignores SetTimeout.
            cmd.CommandTimeout = 600;
            cmd.CommandText = proc.GetProcName();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Transaction = _ActiveTrans;
            
            // DeriveParameters fills the collection from the procedure's definition on the server,
            // so parameter names come from the database and input values are looked up on proc by
            // those names.
            _Driver.DeriveParameters(cmd);
            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Input)
                {
                    p.Value = proc.GetValue(p.ParameterName);

                }
                else if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
                {// output , InputOutput
                    // Only output and input-output parameters are reset here; the return-value
                    // parameter is left as derived.
                    p.Value = DBNull.Value;
                }
            }
            cmd.ExecuteNonQuery();
            // Output values are read back only after execution; Convert.ToInt32 on a DBNull return
            // value throws an InvalidCastException.
            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
                {// output , InputOutput
                    proc.SetValue(p.ParameterName, p.Value);
                }
                else if (p.Direction == ParameterDirection.ReturnValue)// Return                
                    proc._ReturnValue = Convert.ToInt32(p.Value);
            }
        }

        /// <summary>
        /// 得到存贮过程的DataReader
        /// </summary>
        /// <param name="proc"></param>
        /// <returns></returns>
        public IDataReader GetProcDataReader(StoredProc proc)
        {
            IDbCommand cmd = _Connection.CreateCommand();
            cmd.CommandText = proc.GetProcName();
            if (_Timeout != 0)
            {
                cmd.CommandTimeout = _Timeout;
            }
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Transaction = _ActiveTrans;
                       
            _Driver.DeriveParameters(cmd);
            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Input)
                {
                    object value = proc.GetValue(p.ParameterName);
                    p.Value = value;

                }
                else
                {// output , InputOutput
                    // Every parameter that is not plain input, including the return-value slot,
                    // starts as DBNull.
                    p.Value = DBNull.Value;
                }
            }
            IDataReader reader = cmd.ExecuteReader();
            // A DBNull return value leaves _ReturnValue unchanged, unlike the other procedure
            // methods.
            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
                {// output , InputOutput
                    proc.SetValue(p.ParameterName, p.Value);
                }
                else if (p.Direction == ParameterDirection.ReturnValue && p.Value != DBNull.Value)// Return                
                    proc._ReturnValue = Convert.ToInt32(p.Value);
            }
            // The reader stays open and belongs to the caller.
            return reader;
        }
        /// <summary>
        /// 得到存贮过程的单个DataTable
        /// </summary>
        /// <param name="proc"></param>
        /// <returns></returns>
        public DataTable GetProcDataTable(StoredProc proc)
        {
            IDbCommand cmd = _Connection.CreateCommand();
            cmd.CommandText = proc.GetProcName();
            if (_Timeout != 0)
            {
                cmd.CommandTimeout = _Timeout;
            }
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Transaction = _ActiveTrans;
            
            _Driver.DeriveParameters(cmd);
            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Input)
                {
                    object value = proc.GetValue(p.ParameterName);
                    p.Value = value;

                }
                else
                {// output , InputOutput
                    p.Value = DBNull.Value;
                }
            }
            // Output values are copied into proc only after DbUtil.ConvertTable has consumed the
            // reader.
            DataTable result = DbUtil.ConvertTable(cmd.ExecuteReader());
            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
                {// output , InputOutput
                    proc.SetValue(p.ParameterName, p.Value);
                }
                else if (p.Direction == ParameterDirection.ReturnValue)// Return                
                    proc._ReturnValue = Convert.ToInt32(p.Value);
            }
            return result;            
        }
        /// <summary>
        /// 得到存贮过程的DataSet
        /// </summary>
        /// <param name="proc"></param>
        /// <returns></returns>
        public DataSet GetProcDataSet(StoredProc proc)
        {
            IDbCommand cmd = _Connection.CreateCommand();
            cmd.CommandText = proc.GetProcName();
            if (_Timeout != 0)
            {
                cmd.CommandTimeout = _Timeout;
            }
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Transaction = _ActiveTrans;
            
            _Driver.DeriveParameters(cmd);
            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Input)
                {
                    object value = proc.GetValue(p.ParameterName);
                    p.Value = value;

                }
                else
                {// output , InputOutput
                    p.Value = DBNull.Value;
                }
            }
            IDataReader reader = cmd.ExecuteReader();
            DataSet result = new DataSet();
            try
            {
                // Builds one table for each result set: the first is read, then NextResult moves
                // through the rest.
                result.Tables.Add(DbUtil.ConvertTableFromReader(reader));
                while (reader.NextResult())
                {
                    result.Tables.Add(DbUtil.ConvertTableFromReader(reader));
                }
            }
            finally
            {
                // The reader is closed before output parameters are read, because ADO.NET fills
                // output values only once the reader is closed.
                reader.Close();
            }

            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
                {// output , InputOutput
                    proc.SetValue(p.ParameterName, p.Value);
                }
                else if (p.Direction == ParameterDirection.ReturnValue)// Return                
                    proc._ReturnValue = Convert.ToInt32(p.Value);
            }
            return result;
        }


        /// <summary>
        /// 返回存储过程的DataTable(有分页功能，但这个功能似乎比较低下)
        /// </summary>
        /// <param name="proc"></param>
        /// <param name="startIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable GetTable(StoredProc proc, int startIndex, int pageSize)
        {
            IDbCommand cmd = _Connection.CreateCommand();
            cmd.CommandText = proc.GetProcName();
            if (_Timeout != 0)
            {
                cmd.CommandTimeout = _Timeout;
            }
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Transaction = _ActiveTrans;
            
            _Driver.DeriveParameters(cmd);
            foreach (IDbDataParameter p in cmd.Parameters)
            {
                if (p.Direction == ParameterDirection.Input)
                {
                    object value = proc.GetValue(p.ParameterName);
                    p.Value = value;

                }
                else
                {// output , InputOutput
                    p.Value = DBNull.Value;
                }
            }
            // The driver's GetDataSet does the paging with startIndex and pageSize; OleDbDriver
            // skips startIndex records and keeps pageSize.
            DataSet ds = _Driver.GetDataSet(cmd, startIndex, pageSize);
            DataTable result = ds.Tables[0];
            // The table is removed from its DataSet because a DataTable can belong to only one
            // DataSet, which lets the caller add it elsewhere.
            ds.Tables.Remove(result);
            result.TableName = "";
            return result;
        }
        /// <summary>
        /// 返回一个DATASET
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetDataSet(string sql)
        {
            // Runs raw SQL without parameters or placeholder replacement; each result set becomes
            // one table, as in GetProcDataSet, and the reader is closed before returning.
            IDbCommand cmd = _Connection.CreateCommand();
            cmd.CommandText = sql;
            if (_Timeout != 0)
            {
                cmd.CommandTimeout = _Timeout;
            }
            cmd.CommandType = CommandType.Text;
            cmd.Transaction = _ActiveTrans;
            IDataReader reader = cmd.ExecuteReader();
            DataSet result = new DataSet();
             try
            {
                result.Tables.Add(DbUtil.ConvertTableFromReader(reader));
                while (reader.NextResult())
                {
                    result.Tables.Add(DbUtil.ConvertTableFromReader(reader));
                }
            }
            finally
            {
                reader.Close();
            }
            return result;
        }
     }
}
