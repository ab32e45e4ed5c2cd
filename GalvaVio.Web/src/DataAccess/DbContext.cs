/*
 * Wraps one ADO.NET connection made through an IDbDriver and runs SQL text and stored procedures
 * on it, tracing most SQL calls through DbGlobal. The constructor builds the connection string
 * from AppSettings, the session's tenant database name and two decryption steps, and SetConnection
 * creates the connection, which only Open opens. One transaction at a time is held in
 * _ActiveTrans, and each command created here is assigned it. Stored procedure calls take their
 * parameter list from the driver and move values in and out through the StoredProc object.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using GalvaVio.Web.Utils;

namespace GalvaVio.Web.DataAccess
{
	public class DbContext : IDisposable
	{
		/// <summary>
		/// Set once by the constructor; it creates the connection, derives procedure parameters and
		/// fills paged DataSets.
		/// </summary>
		private IDbDriver _Driver;
		private IDbConnection _Connection;
		/// <summary>
		/// Null until BeginTrans; CommitTrans and RollbackTrans do not clear it, so later commands
		/// are still assigned that transaction until BeginTrans runs again.
		/// </summary>
		private IDbTransaction _ActiveTrans;
		/// <summary>
		/// Only compared with zero; its value never reaches a command.
		/// </summary>
		private int _Timeout;

		/// <summary>
		/// Only the ConnectionString setting in AppSettings is used. "{DbName}" is filled from the
		/// session's CUST_DB_NAME, or empty when there is no HttpContext or session. The flag
		/// passed to DecryConnString tells it whether a tenant name was found.
		/// </summary>
		public DbContext(IDbDriver driver)
		{
			_Driver = driver;
			string p_connstr = Common.VarToStr(ConfigurationManager.AppSettings["ConnectionString"]);

			if (p_connstr != null)
			{
				//根据Session变量替换连接池字符串中的“{DbName}”为：多租户下该租户的数据库名
				HttpContext context = HttpContext.Current;
				string dbName = Common.VarToStr(context == null || context.Session == null ? "" : context.Session["CUST_DB_NAME"]);
				p_connstr = ZalvoRa.Core.BaseUtil.ReplaceDbNameInConnStr(p_connstr, dbName);

				//解密连接池字符串
				p_connstr = FileOperUtil.DecryConnString(p_connstr, !string.IsNullOrEmpty(dbName));
				// The string has already passed through DecryConnString here; SetConnection then
				// decrypts any brace-wrapped parts that remain.
				SetConnection(p_connstr);
			}
		}

		/// <summary>
		/// Shared by GetRecordReader, GetBlobReader, Execute and GetScalar. The caller's
		/// SqlParameter objects are added to the command as they are, and their null input values
		/// are replaced in place.
		/// </summary>
		private IDbCommand PrepareCommand(string sql, params SqlParameter[] parameters)
		{
			IDbCommand cmd = _Connection.CreateCommand();
			cmd.CommandText = sql;
			cmd.Transaction = _ActiveTrans;
			if (_Timeout != 0)
			{
				// The timeout is raised to 200 seconds only when SetTimeout set a non-zero value.
				// The value passed is not used.
				cmd.CommandTimeout = 200;//原始为30
			}
			if (parameters != null)
			{
				foreach (IDataParameter parameter in parameters)
				{
					// Null values on input parameters are turned into DBNull, since ADO.NET
					// requires that for SQL NULL.
					if (parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input)
					{
						if (parameter.Value == null)
						{
							parameter.Value = DBNull.Value;
						}
					}
					cmd.Parameters.Add(parameter);
				}
			}
			return cmd;
		}

		public bool HasConnection
		{
			get { return _Connection != null; }
		}

		public void SetConnection(string connectionString)
		{
			// 解密连接串中的密文，{对应的内容是密文}
			Regex regx = new Regex("{[\\S]*?}");

			// Each brace-wrapped run without whitespace is swapped for the decryption of the text
			// inside it, so "{abc}" passes "abc". The lazy match stops at the first closing brace.
			connectionString = regx.Replace(connectionString, (Match m) =>
			{ return SysUtil.Decrypt(m.Value.Substring(1, m.Value.Length - 2), "YOUR_KEY"); });

			// The connection is only created here; commands need Open to have been called first.
			_Connection = _Driver.CreateConnection(connectionString);
		}

		public void Open()
		{
			_Connection.Open();
		}

		public void Close()
		{
			_Connection.Close();
		}

		/// <summary>
		/// HasConnection tells whether a connection exists; this and the members below use
		/// _Connection without a null check.
		/// </summary>
		public bool Connected
		{ get { return _Connection.State == ConnectionState.Open; } }

		public IDbConnection Connection
		{ get { return _Connection; } }

		public void SetTimeout(int value)
		{
			_Timeout = value;
		}

		public void BeginTrans()
		{
			// Requires an open connection, and replaces any transaction already held in
			// _ActiveTrans.
			_ActiveTrans = _Connection.BeginTransaction();
		}

		public void CommitTrans()
		{
			_ActiveTrans.Commit();
		}

		public void RollbackTrans()
		{
			_ActiveTrans.Rollback();
		}

		public IDataReader GetRecordReader(string sql, params SqlParameter[] parameters)
		{
			// A null params array becomes an empty one, so tracing and PrepareCommand always get
			// an array.
			if (parameters == null)
			{
				parameters = new SqlParameter[0];
			}
			DbGlobal.TraceSqlAndParams(sql, parameters);
			//兼容Odbc
			sql = sql.Replace("{where}", "where").Replace("{WHERE}", "where");
			return PrepareCommand(sql, parameters).ExecuteReader();
		}

		public IDataReader GetRecordReader(SqlTable table)
		{
			return GetRecordReader(table.Sql, table.Parameters.ToArray());
		}

		public DbBlobReader GetBlobReader(string sql, params SqlParameter[] parameters)
		{
			if (parameters == null)
			{
				parameters = new SqlParameter[0];
			}
			DbGlobal.TraceSqlAndParams(sql, parameters);
			// DbBlobReader gets the command unexecuted.
			return new DbBlobReader(PrepareCommand(sql, parameters));
		}

		public int Execute(string sql, params SqlParameter[] parameters)
		{
			if (parameters == null)
			{
				parameters = new SqlParameter[0];
			}
			// Null or empty SQL returns 0 without tracing or touching the connection.
			if (Common.VarToStr(sql).Length > 0)
			{
				DbGlobal.TraceSqlAndParams(sql, parameters);
				return PrepareCommand(sql, parameters).ExecuteNonQuery();
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// 执行一组Sql语句
		/// </summary>
		/// <param name="sqlList"></param>
		/// <param name="parameters"></param>
		/// <returns>返回执行成功的语句行数，失败返回0</returns>
		public int Execute(List<string> sqlList, params SqlParameter[] parameters)
		{
			IDbCommand cmd = _Connection.CreateCommand();
			// Starts its own transaction, so the connection must be open, and any transaction the
			// caller began is replaced.
			BeginTrans();
			cmd.Transaction = _ActiveTrans;
			int result = 0;

			try
			{
				if (parameters == null)
				{
					parameters = new SqlParameter[0];
				}
				// Every statement gets the same parameter array. With three statements where the
				// second fails, the first is rolled back and the result is 0, not 1.
				foreach (string sql in sqlList)
				{
					DbGlobal.TraceSqlAndParams(sql, parameters);
					IDbCommand sqlCmd = PrepareCommand(sql, parameters);
					sqlCmd.ExecuteNonQuery();
					// A SqlParameter can belong to only one parameter collection at a time, so
					// clearing detaches them before the next statement adds them again.
					sqlCmd.Parameters.Clear();
					result++;
				}
				CommitTrans();
			}
			catch
			{
				// Any exception rolls back all statements and is not rethrown; the caller sees
				// only the 0.
				RollbackTrans();
				result = 0;
			}

			return result;
		}

		public object GetScalar(string sql, params SqlParameter[] parameters)
		{
			if (parameters == null)
			{
				parameters = new SqlParameter[0];
			}
			sql = sql.Replace("{where}", "where").Replace("{WHERE}", "where");
			DbGlobal.TraceSqlAndParams(sql, parameters);
			return PrepareCommand(sql, parameters).ExecuteScalar();
		}

		/// <summary>
		/// Flattens all rows into one array row by row: two rows of three columns give six values,
		/// r1c1, r1c2, r1c3, r2c1 and so on.
		/// </summary>
		public object[] GetArray(string sql, params SqlParameter[] parameters)
		{
			IDataReader reader = GetRecordReader(sql, parameters);
			List<object> result = new List<object>();

			try
			{
				while (reader.Read())
				{
					for (int i = 0; i < reader.FieldCount; i++)
					{
						result.Add(reader[i]);
					}
				}
			}
			finally
			{
				reader.Close();
			}

			return result.ToArray();
		}

		public object[] GetArray(SqlTable table)
		{
			return GetArray(table.Sql, table.Parameters.ToArray());
		}

		/// <summary>
		/// Parameters are derived from the server's procedure signature. Input values come from the
		/// proc's matching fields, and output values are copied back after execution.
		/// </summary>
		public void ExecProc(StoredProc proc)
		{
			IDbCommand cmd = _Connection.CreateCommand();

			cmd.CommandText = proc.GetProcName();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Transaction = _ActiveTrans;
			// Parameter names come from the driver, so proc.GetValue and proc.SetValue are looked
			// up with those names.
			_Driver.DeriveParameters(cmd);
			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Input)
				{
					parameter.Value = proc.GetValue(parameter.ParameterName);
				}
				else if (parameter.Direction == ParameterDirection.Output ||
					parameter.Direction == ParameterDirection.InputOutput)
				{
					// Output slots start as DBNull so no value from the caller goes in.
					parameter.Value = DBNull.Value;
				}
			}

			cmd.ExecuteNonQuery();

			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput)
				{
					proc.SetValue(parameter.ParameterName, parameter.Value);
				}
				else if (parameter.Direction == ParameterDirection.ReturnValue)
				{
					// A DBNull return value makes Convert.ToInt32 throw here.
					proc._ReturnValue = Convert.ToInt32(parameter.Value);
				}
			}
		}

		public IDataReader GetProcDataReader(StoredProc proc)
		{
			IDbCommand cmd = _Connection.CreateCommand();

			cmd.CommandText = proc.GetProcName();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Transaction = _ActiveTrans;
			_Driver.DeriveParameters(cmd);

			// 参数赋值
			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Input)
				{
					object objParameter = proc.GetValue(parameter.ParameterName);
					parameter.Value = objParameter;
				}
				else
				{
					// Every direction other than Input, ReturnValue included, starts as DBNull.
					parameter.Value = DBNull.Value;
				}
			}
			// Output and return values are read right after ExecuteReader, before the reader has
			// been consumed. At that point they may not be filled in yet.
			IDataReader reader = cmd.ExecuteReader();

			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput)
				{
					proc.SetValue(parameter.ParameterName, parameter.Value);
				}
				else if (parameter.Direction == ParameterDirection.ReturnValue && !(parameter.Value is DBNull))
				{
					proc._ReturnValue = Convert.ToInt32(parameter.Value);
				}
			}
			// The reader is returned open; the caller must close it, and the connection serves no
			// other command until then.
			return reader;
			// ExecuteReader后Output和InputOutput的参数值为未知
		}

		public DataTable GetProcDataTable(StoredProc proc)
		{
			IDbCommand cmd = _Connection.CreateCommand();

			cmd.CommandText = proc.GetProcName();
			// Here the 200-second timeout applies when no timeout was set, which is the opposite
			// of the condition in PrepareCommand.
			if (_Timeout == 0)
			{
				cmd.CommandTimeout = 200;// 原始为30
			}
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Transaction = _ActiveTrans;
			_Driver.DeriveParameters(cmd);

			// 参数赋值
			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Input)
				{
					object objParameter = proc.GetValue(parameter.ParameterName);
					parameter.Value = objParameter;
				}
				else
				{
					parameter.Value = DBNull.Value;
				}
			}
			DataTable dt = DbUtil.ConvertTable(cmd.ExecuteReader());

			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput)
				{
					proc.SetValue(parameter.ParameterName, parameter.Value);
				}
				else if (parameter.Direction == ParameterDirection.ReturnValue)
				{
					proc._ReturnValue = Convert.ToInt32(parameter.Value);
				}
			}
			return dt;
		}

		public DataTable GetSqlTable(string sql)
		{
			IDbCommand cmd = _Connection.CreateCommand();
			cmd.CommandText = sql;
			if (_Timeout == 0)
			{
				cmd.CommandTimeout = 200;// 原始为30
			}
			cmd.CommandType = CommandType.Text;
			cmd.Transaction = _ActiveTrans;
			return DbUtil.ConvertTable(cmd.ExecuteReader());
		}

		public DataSet GetProcDataSet(StoredProc proc)
		{
			IDbCommand cmd = _Connection.CreateCommand();

			cmd.CommandText = proc.GetProcName();
			if (_Timeout == 0)
			{
				cmd.CommandTimeout = 200;//为防止Reader未读完导致SQL Server死锁，加大超时时间
			}
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Transaction = _ActiveTrans;
			_Driver.DeriveParameters(cmd);

			// 参数赋值
			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Input)
				{
					object objParameter = proc.GetValue(parameter.ParameterName);
					parameter.Value = objParameter;
				}
				else
				{
					parameter.Value = DBNull.Value;
				}
			}
			// Every result set is copied into the DataSet before the reader is closed. Output
			// parameters become readable only after the reader closes.
			IDataReader reader = cmd.ExecuteReader();
			DataSet result = new DataSet();
			try
			{
				// Result sets land in the DataSet in the order the procedure returns them: three
				// SELECTs give Tables[0] to Tables[2].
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
			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput)
				{
					proc.SetValue(parameter.ParameterName, parameter.Value);
				}
				else if (parameter.Direction == ParameterDirection.ReturnValue)
				{
					proc._ReturnValue = Convert.ToInt32(parameter.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Paging is left to the driver's GetDataSet with startIndex and pageSize; parameters are
		/// filled as in the other procedure methods, and output values are not copied back to proc.
		/// </summary>
		public DataTable GetTable(StoredProc proc, int startIndex, int pageSize)
		{
			IDbCommand cmd = _Connection.CreateCommand();

			cmd.CommandText = proc.GetProcName();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Transaction = _ActiveTrans;
			_Driver.DeriveParameters(cmd);

			// 参数赋值
			foreach (IDbDataParameter parameter in cmd.Parameters)
			{
				if (parameter.Direction == ParameterDirection.Input)
				{
					object objParameter = proc.GetValue(parameter.ParameterName);
					parameter.Value = objParameter;
				}
				else
				{
					parameter.Value = DBNull.Value;
				}
			}
			// The first table is detached from its DataSet so it can be returned alone.
			DataSet ds = _Driver.GetDataSet(cmd, startIndex, pageSize);
			DataTable result = ds.Tables[0];

			ds.Tables.Remove(result);
			// The returned table carries no name, whatever name the driver gave it.
			result.TableName = "";
			return result;
		}

		/// <summary>
		/// Closes the connection but does not dispose it; an open transaction is not touched.
		/// </summary>
		void IDisposable.Dispose()
		{
			// The connection object is kept, so Open can be called again after Dispose.
			Close();
		}
	}
}
