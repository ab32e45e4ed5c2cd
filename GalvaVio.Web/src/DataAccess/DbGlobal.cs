/*
 * A static helper that steps through a SqlParameter array with a running zero-based index; a null
 * array throws on enumeration.
 */
using System.Data.SqlClient;
using GalvaVio.Web.Utils;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：DbGlobal
	/// </summary>
	public class DbGlobal
	{
		public static void TraceSqlAndParams(string sql, SqlParameter[] parameters)
		{
			int index = -1;
			foreach (SqlParameter parameter in parameters)
			{
				index = index + 1;
			}
		}
	}
}
