/*
 * Holds a SQL text, its SqlParameter list and an optional key field name. A null parameter list is
 * replaced with an empty one, so Parameters is never null.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：SqlTable
	/// </summary>
	public class SqlTable
	{
		private string _Sql;
		private string _KeyField;
		private List<SqlParameter> _Parameters;

		public SqlTable(string sql, List<SqlParameter> parameters)
		{
			_Sql = sql;
			_Parameters = parameters;
			if (_Parameters == null)
			{
				_Parameters = new List<SqlParameter>();
			}
		}

		/// <summary>
		/// Chains to the two-argument constructor first, so the null-list substitution still
		/// applies.
		/// </summary>
		public SqlTable(string sql, List<SqlParameter> parameters, string keyField): this(sql, parameters)
		{
			_KeyField=keyField;
		}

		public string KeyField{ get { return this._KeyField; } }

		public string Sql { get { return _Sql; } }

		public List<SqlParameter> Parameters { get { return _Parameters; } }
	}
}
