/*
 * Gives subclasses static access to two SQLite files, a base database and a sales database, named
 * by the SQLiteDatabase and SQLiteDataSales app settings. Both sit in the directory of the
 * executing assembly. A subclass first calls CreateConnectionString_Base or _Sale to fill the
 * shared static paths and connection strings. The one-shot Execute methods each open their own
 * connection, attach the other file when the SQL names wxbase. or wxsales., run the statement and
 * detach. Multi-statement work goes through GetTransaction_*, which takes the shared mutex and
 * stores a static connection and transaction. The transaction-taking overloads run on that
 * connection, and CommitTransaction_* or RollbackTransaction_* end it and release the mutex.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Threading;


namespace MiraRen
{
    /// <summary>
    /// SQLiteHelper is responsible for the db connection and access for SQLite
    /// </summary>
    public class SQLiteHelper
    {
        //提供线程等待使用
        public static Mutex mutex = new Mutex();

        #region SQLite

        //SQLite数据库名称和存储地址
        protected static string DataName;
        /// <summary>
        /// Full file paths used by AttachData. Both Create methods set both paths, so after either
        /// call a query can attach the other file.
        /// </summary>
        protected static string DataPath_Base;
        protected static string DataPath_Sale;
        //连接数据库的字符
        protected static string _BaseConnectionString;
        /// <summary>
        /// Stays null until CreateConnectionString_Sale runs; GetConnectionString_Sale then hands
        /// null to the new connection.
        /// </summary>
        protected static string _SaleConnectionString;
        /// <summary>
        /// 基础数据库连接对象
        /// </summary>
        protected static SQLiteConnection _BaseConnection;
        /// <summary>
        /// 销售数据库连接对象
        /// </summary>
        protected static SQLiteConnection _SaleConnection;
        /// <summary>
        /// 基础数据库事务对象
        /// </summary>
        protected static SQLiteTransaction _BaseTransaction;
        /// <summary>
        /// 销售数据库事务对象
        /// </summary>
        protected static SQLiteTransaction _SaleTransaction;

        /// <summary>
        /// 获取基础数据，连接字符
        /// </summary>
        /// <returns></returns>
        protected static string GetConnectionString_Base()
        {
            // Returns the field set by CreateConnectionString_Base, or null if that method has not
            // run yet.
            string connetionString = string.Empty;
            try
            {
                connetionString = _BaseConnectionString;
            }
            catch
            {
                connetionString = string.Empty;
            }
            return connetionString;
        }

        /// <summary>
        /// 获取销售数据，连接字符
        /// </summary>
        /// <returns></returns>
        protected static string GetConnectionString_Sale()
        {
            string connetionString = string.Empty;
            try
            {
                connetionString = _SaleConnectionString;
            }
            catch
            {
                connetionString = string.Empty;
            }
            return connetionString;
        }

        /// <summary>
        /// 创建基础数据连接字符
        /// </summary>
        public static void CreateConnectionString_Base()
        {
            // AppSettings returns null for a missing key, so ToString throws
            // NullReferenceException. Both SQLiteDatabase and SQLiteDataSales must be configured,
            // because both paths are built here.
            string SQliteFile = ConfigurationManager.AppSettings["SQLiteDatabase"].ToString();
            Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            // The setting is joined to the assembly's directory with a backslash: directory D and
            // setting f.db give the connection string Data Source=D\f.db.
            SQliteFile = new System.IO.FileInfo(asm.Location).Directory.FullName + "\\" + SQliteFile;
            DataPath_Base = new System.IO.FileInfo(asm.Location).Directory.FullName + "\\" + ConfigurationManager.AppSettings["SQLiteDatabase"].ToString();
            DataPath_Sale = new System.IO.FileInfo(asm.Location).Directory.FullName + "\\" + ConfigurationManager.AppSettings["SQLiteDataSales"].ToString();
            // DataName holds the file name set by whichever Create method ran most recently, base
            // or sales.
            DataName = SQliteFile;
            _BaseConnectionString = string.Format("Data Source={0}", SQliteFile);
        }

        /// <summary>
        /// 创建销售数据连接字符
        /// </summary>
        protected static void CreateConnectionString_Sale()
        {
            // Protected, unlike the base version, so only subclasses can prepare the sales
            // connection string.
            string SQliteFile = ConfigurationManager.AppSettings["SQLiteDataSales"].ToString();
            Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            SQliteFile = new System.IO.FileInfo(asm.Location).Directory.FullName + "\\" + SQliteFile;
            DataPath_Base = new System.IO.FileInfo(asm.Location).Directory.FullName + "\\" + ConfigurationManager.AppSettings["SQLiteDatabase"].ToString();
            DataPath_Sale = new System.IO.FileInfo(asm.Location).Directory.FullName + "\\" + ConfigurationManager.AppSettings["SQLiteDataSales"].ToString();
            DataName = SQliteFile;
            _SaleConnectionString = string.Format("Data Source={0}", SQliteFile);
        }

        /// <summary>
        /// 基础数据执行非查询SQL语句,isAttach:附件
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">参数集</param>
        protected static int ExecuteNonQuery_Base(String sql, params SQLiteParameter[] parameters)
        {
            // Opens a new connection per call and returns the affected row count. If the statement
            // throws, the transaction is disposed without Commit and its work is rolled back.
            int ret = 0;
            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString_Base()))
            {
                connection.Open();
                // Attaching happens before BeginTransaction because SQLite refuses ATTACH inside
                // an open transaction.
                bool isConnecting = AttachData(sql, connection);
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        cmd.CommandText = sql;
                        if (parameters != null)
                        {
                            cmd.Parameters.AddRange(parameters);
                        }
                        ret = cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                // Detach runs on the same connection after the commit, since an attached database
                // belongs only to the connection that attached it.
                if (isConnecting)
                {
                    DetachData(connection);
                }
            }
            return ret;
        }

        /// <summary>
        /// 销售数据执行非查询SQL语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">参数集</param>
        protected static int ExecuteNonQuery_Sale(String sql, params SQLiteParameter[] parameters)
        {
            // Same flow as the base version, against the sales file.
            int ret = 0;
            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString_Sale()))
            {
                connection.Open();
                bool isConnecting = AttachData(sql, connection);
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(connection))
                    {
                        cmd.CommandText = sql;
                        if (parameters != null)
                        {
                            cmd.Parameters.AddRange(parameters);
                        }
                        ret = cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                if (isConnecting)
                {
                    DetachData(connection);
                }
            }
            return ret;
        }

        /// <summary>
        /// 基础数据执行SELECT语句返回DataReader,isAttach:附件
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">参数集</param>
        protected static SQLiteDataReader ExecuteReader_Base(String sql, params SQLiteParameter[] parameters)
        {
            // The connection is not wrapped in using. CommandBehavior.CloseConnection closes it
            // when the caller closes or disposes the returned reader, so the caller must do so to
            // release the file.
            SQLiteConnection connection = new SQLiteConnection(GetConnectionString_Base());
            connection.Open();
            bool isConnecting = AttachData(sql, connection);
            SQLiteCommand cmd = new SQLiteCommand(sql, connection);
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            // Detaching is skipped when rows exist, because the reader still reads through the
            // attached tables; that attachment then ends when the connection closes with the
            // reader.
            if (isConnecting && !reader.HasRows)
            {
                DetachData(connection);
            }
            return reader;
        }

        /// <summary>
        /// 销售数据,执行SELECT语句返回DataReader
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">参数集</param>
        protected static SQLiteDataReader ExecuteReader_Sale(String sql, params SQLiteParameter[] parameters)
        {
            // Same flow as ExecuteReader_Base, against the sales file, with the same duty to close
            // the reader.
            SQLiteConnection connection = new SQLiteConnection(GetConnectionString_Sale());
            connection.Open();
            bool isConnecting = AttachData(sql, connection);
            SQLiteCommand cmd = new SQLiteCommand(sql, connection);
            if (parameters != null)
            {
                cmd.Parameters.AddRange(parameters);
            }
            SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            if (isConnecting && !reader.HasRows)
            {
                DetachData(connection);
            }
            return reader;
        }

        /// <summary>
        /// 基础数据库，执行SQL查询，返回DataTable
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">SqlParameters参数集</param>
        /// <returns></returns>
        protected static DataTable ExecuteDataTable_Base(String sql, SQLiteParameter[] parameters = null)
        {
            // parameters defaults to null, so a plain query needs no second argument. The using
            // blocks close the connection after the filled table is returned.
            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString_Base()))
            {
                connection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    // The attach must precede Fill so the query can resolve wxbase. or wxsales.
                    // names.
                    bool isConnecting = AttachData(sql, connection);
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    DataTable newDT = new DataTable();
                    da.Fill(newDT);
                    if (isConnecting)
                    {
                        DetachData(connection);
                    }
                    return newDT;
                }
            }
        }

        /// <summary>
        /// 销售数据，执行SQL查询，返回DataTable
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">SqlParameters参数集</param>
        /// <returns></returns>
        protected static DataTable ExecuteDataTable_Sale(String sql, SQLiteParameter[] parameters = null)
        {
            // Same flow as ExecuteDataTable_Base, against the sales file.
            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString_Sale()))
            {
                connection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    bool isConnecting = AttachData(sql, connection);
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    DataTable newDT = new DataTable();
                    da.Fill(newDT);
                    if (isConnecting)
                    {
                        DetachData(connection);
                    }
                    return newDT;
                }
            }
        }

        /// <summary>
        /// 基础数据库，执行SQL查询，返回DataSet,isAttach:附件
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">参数集</param>
        /// <returns></returns>
        protected static DataSet ExecuteDataSet_Base(String sql, params SQLiteParameter[] parameters)
        {
            // Unlike ExecuteDataTable_Base, parameters is a params array. Fill adds one table to
            // the DataSet for each result set the SQL returns.
            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString_Base()))
            {
                connection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
                {
                    bool isConnecting = AttachData(sql, connection);
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    if (isConnecting)
                    {
                        DetachData(connection);
                    }
                    return ds;
                }
            }
        }

        /// <summary>
        /// 销售数据库,执行SQL查询，返回DataSet
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">参数集合</param>
        /// <returns></returns>
        protected static DataSet ExecuteDataSet_Sale(String sql, params SQLiteParameter[] parameters)
        {
            // Same flow as ExecuteDataSet_Base, against the sales file.
            using (SQLiteConnection connection = new SQLiteConnection(GetConnectionString_Sale()))
            {
                connection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
                {
                    bool isConnecting = AttachData(sql, connection);
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    da.Fill(ds);
                    if (isConnecting)
                    {
                        DetachData(connection);
                    }
                    return ds;
                }
            }
        }

        /// <summary>
        /// 基础数据，e执行SQL语句，返回第一行第一列的值 
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">SqlParameters参数集</param>
        /// <returns></returns>
        protected static object ExecuteScalar_Base(String sql, SQLiteParameter[] parameters = null)
        {
            // Returns the first column of the first row, or null when the query yields no rows.
            string connectiongString = GetConnectionString_Base();
            using (SQLiteConnection connection = new SQLiteConnection(connectiongString))
            {
                connection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(connection))
                {
                    bool isConnecting = AttachData(sql, connection);
                    cmd.CommandText = sql;
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    object ret = cmd.ExecuteScalar();
                    if (isConnecting)
                    {
                        DetachData(connection);
                    }
                    return ret;
                }
            }
        }

        /// <summary>
        /// 销售数据,执行SQL语句，返回第一行第一列的值 
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="parameters">SqlParameters参数集</param>
        /// <returns></returns>
        protected static object ExecuteScalar_Sale(String sql, SQLiteParameter[] parameters = null)
        {
            // Same flow as ExecuteScalar_Base, against the sales file.
            string connectiongString = GetConnectionString_Sale();
            using (SQLiteConnection connection = new SQLiteConnection(connectiongString))
            {
                connection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(connection))
                {
                    bool isConnecting = AttachData(sql, connection);
                    cmd.CommandText = sql;
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    object ret = cmd.ExecuteScalar();
                    if (isConnecting)
                    {
                        DetachData(connection);
                    }
                    return ret;/*用Convert.ToInt32(情况较多，可以避免对返回值进行转换)*/
                }
            }
        }

        /// <summary>
        /// 附件数据库
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected static bool AttachData(string sql, SQLiteConnection connection)
        {
            // Matching is case-insensitive over the whole SQL text, including string literals;
            // "SELECT * FROM WXSALES.Orders" attaches the sales file as wxsales. When both
            // prefixes appear, the second assignment wins and only wxsales is attached.
            var sqlAttach = "";
            if (sql.ToLower().Contains("wxbase."))
            {
                // Single quotes in the path are doubled so the path stays one SQL string literal.
                sqlAttach = " attach '" + (DataPath_Base ?? "").Replace("'", "''") + "' as wxbase; ";
            }
            if (sql.ToLower().Contains("wxsales."))
            {
                sqlAttach = " attach '" + (DataPath_Sale ?? "").Replace("'", "''") + "' as wxsales; ";
            }
            if (sqlAttach != "")
            {
                // Runs the ATTACH on the caller's open connection; returning true tells the caller
                // to call DetachData afterwards.
                ExecuteDetachSql(sqlAttach, connection);
                return true;
            }
            return false;
        }


        /// <summary>
        /// 分离数据库
        /// </summary>
        /// <param name="connection"></param>
        protected static void DetachData(SQLiteConnection connection)
        {
            // The alias comes only from the connection string: a connection whose string contains
            // the tested text detaches wxbase, and any other detaches wxsales.
            var sqlDetach = "";
            if (connection.ConnectionString.Contains("BravoVo_Data_Sales"))
            {
                sqlDetach = " detach wxbase; ";
            }
            else
            {
                sqlDetach = " detach wxsales; ";
            }
            // Detaching an alias that is not attached on this connection is an SQLite error, which
            // reaches the caller through ExecuteDetachSql.
            ExecuteDetachSql(sqlDetach, connection);
        }

        /// <summary>
        /// 分离数据库
        /// </summary>
        protected static void ExecuteDetachSql(String sql, SQLiteConnection connection)
        {
            // Runs one statement directly on the given open connection, and any exception is
            // rethrown to the caller. Both AttachData and DetachData use it.
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sql, connection);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 基础数据，获取SQLiteTransaction事务
        /// </summary>
        /// <returns></returns>
        protected static SQLiteTransaction GetTransaction_Base()
        {
            // WaitOne blocks until no other thread holds the mutex. One mutex guards both
            // databases, so only one thread at a time can hold a base or sales transaction. The
            // owning thread may acquire it again, but each acquisition needs its own release.
            mutex.WaitOne();//多线程可能导致的高并发问题 

            //基础数据事务重置
            _BaseTransaction = null;

            // On failure the method returns null but keeps the mutex. The caller must still call
            // CommitTransaction_Base or RollbackTransaction_Base, which release it even when there
            // is nothing to commit.
            try
            {
                //创建基础数据连接
                _BaseConnection = new SQLiteConnection(GetConnectionString_Base());
                _BaseConnection.Open();
                // The transaction belongs to the static _BaseConnection, which the transaction
                // overloads of ExecuteNonQuery_Base and ExecuteScalar_Base use.
                _BaseTransaction = _BaseConnection.BeginTransaction();
            }
            catch (Exception)
            {
                _BaseTransaction = null;
            }
            return _BaseTransaction;
        }

        /// <summary>
        /// 销售数据,获取SQLiteTransaction事务
        /// </summary>
        /// <returns></returns>
        protected static SQLiteTransaction GetTransaction_Sale()
        {
            // Same locking and failure rules as GetTransaction_Base, for the static sales
            // connection and transaction.
            mutex.WaitOne();//多线程可能导致的高并发问题 

            //销售数据事务重置
            _SaleTransaction = null;

            try
            {
                _SaleConnection = new SQLiteConnection(GetConnectionString_Sale());
                _SaleConnection.Open();
                _SaleTransaction = _SaleConnection.BeginTransaction();
            }
            catch (Exception)
            {
                _SaleTransaction = null;
            }
            return _SaleTransaction;
        }

        /// <summary>
        /// 基础数据，提交事务操作
        /// </summary>
        /// <param name="transactions">事务数组</param>
        /// <returns></returns>
        protected static bool CommitTransaction_Base(params SQLiteTransaction[] transactions)
        {
            // With explicit transactions, each is committed in order and the static connection
            // stays open. With none, the static base transaction is committed and its connection
            // closed and discarded. If one commit throws, earlier ones stay committed and the
            // method returns false. The mutex is released in finally, and ReleaseMutex throws
            // ApplicationException on a thread that does not own it, so this must run on the
            // thread that called GetTransaction_Base.
            bool isCommit = false;
            try
            {
                if (transactions != null && transactions.Length > 0)
                {
                    foreach (SQLiteTransaction item in transactions)
                    {
                        item.Commit();
                    }
                    isCommit = true;
                }
                else
                {
                    if (_BaseTransaction != null)
                    {
                        _BaseTransaction.Commit();
                        _BaseConnection.Close();
                        _BaseConnection.Dispose();
                        _BaseConnection = null;
                        isCommit = true;
                    }
                }
            }
            catch
            {
                isCommit = false;
            }
            finally
            {
                //基础数据变更锁定
                mutex.ReleaseMutex();//释放锁定
            }
            return isCommit;
        }

        /// <summary>
        /// 销售数据，提交事务操作
        /// </summary>
        /// <param name="transactions">事务数组</param>
        /// <returns></returns>
        protected static bool CommitTransaction_Sale(params SQLiteTransaction[] transactions)
        {
            // Same modes and mutex rules as CommitTransaction_Base, applied to the sales
            // transaction and connection.
            bool isCommit = false;
            try
            {
                if (transactions != null && transactions.Length > 0)
                {
                    foreach (SQLiteTransaction item in transactions)
                    {
                        item.Commit();
                    }
                    isCommit = true;
                }
                else
                {
                    if (_SaleTransaction != null)
                    {
                        _SaleTransaction.Commit();
                        _SaleConnection.Close();
                        _SaleConnection.Dispose();
                        _SaleConnection = null;
                        isCommit = true;
                    }
                }
            }
            catch
            {
                isCommit = false;
            }
            finally
            {
                //销售数据变更锁定
                mutex.ReleaseMutex();//释放锁定
            }
            return isCommit;
        }

        /// <summary>
        /// 基础数据，回滚操作
        /// </summary>
        /// <param name="transactions">事务数组</param>
        /// <returns></returns>
        protected static bool RollbackTransaction_Base(params SQLiteTransaction[] transactions)
        {
            // Mirrors CommitTransaction_Base. Given transactions are rolled back and the static
            // connection is left open; with none, the static base transaction is rolled back and
            // its connection closed. The mutex is released either way.
            bool isRollback = false;
            try
            {
                if (transactions != null && transactions.Length > 0)
                {
                    foreach (SQLiteTransaction item in transactions)
                    {
                        item.Rollback();
                    }
                    isRollback = true;
                }
                else
                {
                    if (_BaseTransaction != null)
                    {
                        _BaseTransaction.Rollback();
                        _BaseConnection.Close();
                        _BaseConnection.Dispose();
                        _BaseConnection = null;
                        isRollback = true;
                    }
                }
            }
            catch
            {
                isRollback = false;
            }
            finally
            {
                //基础数据变更锁定
                mutex.ReleaseMutex();//释放锁定
            }
            return isRollback;
        }

        /// <summary>
        /// 销售数据，回滚操作
        /// </summary>
        /// <param name="transactions">事务数组</param>
        /// <returns></returns>
        protected static bool RollbackTransaction_Sale(params SQLiteTransaction[] transactions)
        {
            // Same rules as RollbackTransaction_Base, applied to the sales transaction and
            // connection.
            bool isRollback = false;
            try
            {
                if (transactions != null && transactions.Length > 0)
                {
                    foreach (SQLiteTransaction item in transactions)
                    {
                        item.Rollback();
                    }
                    isRollback = true;
                }
                else
                {
                    if (_SaleTransaction != null)
                    {
                        _SaleTransaction.Rollback();
                        _SaleConnection.Close();
                        _SaleConnection.Dispose();
                        _SaleConnection = null;
                        isRollback = true;
                    }
                }
            }
            catch
            {
                isRollback = false;
            }
            finally
            {
                //销售数据变更锁定
                mutex.ReleaseMutex();//释放锁定
            }
            return isRollback;
        }

        /// <summary>
        /// 基础数据,带事务处理的非查询SQL语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="transaction">SQLiteTransaction事务</param>
        /// <param name="parameters">SqlParameters参数集</param>
        /// <returns></returns>
        protected static int ExecuteNonQuery_Base(String sql, SQLiteTransaction transaction, SQLiteParameter[] parameters)
        {
            // Runs on the static _BaseConnection, so it is valid only between GetTransaction_Base
            // and the matching commit or rollback. It does not call AttachData, so the SQL runs
            // exactly as given.
            int ret = 0;
            using (SQLiteCommand cmd = new SQLiteCommand(_BaseConnection))
            {
                cmd.Transaction = transaction;
                cmd.CommandText = sql;
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                ret = cmd.ExecuteNonQuery();
            }
            return ret;
        }

        /// <summary>
        /// 销售数据,带事务处理的非查询SQL语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="transaction">事务对象</param>
        /// <param name="parameters">SqlParameters参数集</param>
        /// <returns></returns>
        protected static int ExecuteNonQuery_Sale(String sql, SQLiteTransaction transaction, SQLiteParameter[] parameters)
        {
            // Sales counterpart, bound to the _SaleConnection opened by GetTransaction_Sale.
            int ret = 0;
            using (SQLiteCommand cmd = new SQLiteCommand(_SaleConnection))
            {
                cmd.Transaction = transaction;
                cmd.CommandText = sql;
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                ret = cmd.ExecuteNonQuery();
            }
            return ret;
        }

        /// <summary>
        /// 基础数据，带事务处理的执行SQL语句，返回第一行第一列的值
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="transaction">事务对象</param>
        /// <param name="parameters">SqlParameters参数集</param>
        /// <returns></returns>
        protected static object ExecuteScalar_Base(String sql, SQLiteTransaction transaction, SQLiteParameter[] parameters)
        {
            // Returns the first column of the first row, or null for no rows, within the caller's
            // transaction on _BaseConnection.
            using (SQLiteCommand cmd = new SQLiteCommand(_BaseConnection))
            {
                cmd.Transaction = transaction;
                cmd.CommandText = sql;
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// 销售数据,带事务处理的执行SQL语句，返回第一行第一列的值
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="transaction">事务对象</param>
        /// <param name="parameters">SqlParameters参数集</param>
        /// <returns></returns>
        protected static object ExecuteScalar_Sale(String sql, SQLiteTransaction transaction, SQLiteParameter[] parameters)
        {
            // Sales counterpart, valid only while the transaction from GetTransaction_Sale is
            // open.
            using (SQLiteCommand cmd = new SQLiteCommand(_SaleConnection))
            {
                cmd.Transaction = transaction;
                cmd.CommandText = sql;
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                return cmd.ExecuteScalar();
            }
        }

        #endregion

        #region 数据转换方法
        /// <summary>
        /// 数据转换，string
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected static string GetString(object item)
        {
            // DBNull.Value also yields an empty string, because its ToString returns String.Empty.
            if (item == null) return string.Empty;
            return item.ToString().Trim();
        }

        /// <summary>
        /// 数据转换，bool
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected static bool GetBool(object item)
        {
            // null gives false, but DBNull.Value reaches Convert.ToBoolean, which throws
            // InvalidCastException.
            if (item == null) return false;
            return Convert.ToBoolean(item);
        }

        /// <summary>
        /// 数据转换，int
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected static int GetInt32(object item)
        {
            // null and DBNull give 0. Values outside Int32 range throw OverflowException; for
            // example, a stored 3000000000.
            if (item == null || item == DBNull.Value) return 0;
            return Convert.ToInt32(item);
        }

        /// <summary>
        /// 数据转换，DateTime
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected static DateTime GetDateTime(object item)
        {
            // Missing values become DateTime.MinValue instead of throwing. Strings are parsed with
            // the current culture.
            if (item == null || item == DBNull.Value) return DateTime.MinValue;
            return Convert.ToDateTime(item);
        }

        /// <summary>
        /// 数据转换，decimal
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected static decimal GetDecimal(object item)
        {
            // null gives decimal.MinValue rather than zero, so a missing value can be told apart
            // from 0. DBNull.Value reaches Convert.ToDecimal and throws InvalidCastException.
            if (item == null) return decimal.MinValue;
            return Convert.ToDecimal(item);
        }

        /// <summary>
        /// 数据转换，double
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected static double GetDouble(object item)
        {
            try
            {
                return Convert.ToDouble(item);
            }
            catch (Exception)
            {
                return double.MinValue;
            }
        }
        #endregion
    }
}
