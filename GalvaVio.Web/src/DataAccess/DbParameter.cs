/*
 * Typed parameter wrappers. Each subclass constructor stores one value in the shared _Value field,
 * and GetValue returns it. The parameterless constructors leave DBNull.Value in place, so a
 * default instance stands for SQL NULL.
 */
using System;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：DbParameter
	/// </summary>
	public class DbParameter
	{
		/// <summary>
		/// Starts as DBNull.Value, and only the value-taking subclass constructors replace it.
		/// </summary>
		internal object _Value = DBNull.Value;

		public object GetValue()
		{
			return _Value;
		}
	}

	public class PInteger : DbParameter
	{
		public PInteger() : base() { }
		public PInteger(int value)
		{
			_Value = value;
		}
	}

	public class PDouble : DbParameter
	{
		public PDouble() : base() { }
		public PDouble(double value)
		{
			_Value = value;
		}
	}

	public class PDateTime : DbParameter
	{
		public PDateTime() : base() { }
		public PDateTime(DateTime value)
		{
			_Value = value;
		}
	}

	public class PBoolean : DbParameter
	{
		public PBoolean() : base() { }
		public PBoolean(bool value)
		{
			_Value = value;
		}
	}

	public class PString : DbParameter
	{
		public PString() : base() { }
		/// <summary>
		/// A null string is stored as null, not as DBNull.Value.
		/// </summary>
		public PString(string value)
		{
			_Value = value;
		}
	}

	public class PBlob : DbParameter
	{
		public PBlob() : base() { }
		public PBlob(byte[] value)
		{
			// A null array is stored as null, not as DBNull.Value.
			_Value = value;
		}
	}
}
