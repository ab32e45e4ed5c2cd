/*
 * Base class for stored procedure wrappers whose public instance fields act as the procedure
 * parameters. Values are read and written by reflection, matching field names to parameter names
 * with Common.SameText after one leading '@' is dropped. The field list is cached only when Self
 * is first read, for example through GetProcName. Self must therefore be touched before GetValue
 * or SetValue, whose loops enumerate _Fields.
 */
using System;
using System.Reflection;
using GalvaVio.Web.Utils;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：StoredProc
	/// </summary>
	public class StoredProc
	{
		private Type _Self;
		private FieldInfo[] _Fields;
		/// <summary>
		/// Set by internal code; callers read it through the ReturnValue property.
		/// </summary>
		internal int _ReturnValue = 0;

		internal Type Self
		{
			get
			{
				if (_Self == null)
				{
					_Self = this.GetType();
					_Fields = _Self.GetFields(BindingFlags.Public | BindingFlags.Instance);
				}
				return _Self;
			}
		}

		protected internal virtual object GetValue(string paramname)
		{
			if (paramname.Substring(0,1) == "@")
			{
				paramname = paramname.Substring(1);
			}
			object result = null;

			// Every field is checked without breaking, so the last matching field wins; a null
			// field value becomes DBNull.Value.
			foreach (FieldInfo field in _Fields)
			{
				if (Common.SameText(field.Name, paramname))
				{
					result = field.GetValue(this);
				}
			}
			if (result == null)
			{
				result = DBNull.Value;
			}

			return result;
		}

		protected internal virtual void SetValue(string paramname, object paramvalue)
		{
			if (paramname.Substring(0, 1) == "@")
			{
				paramname = paramname.Substring(1);
			}
			object field = null;

			// DBNull.Value is turned into null before the assignment; a name that matches no field
			// throws.
			if (DBNull.Value == paramvalue)
			{
				paramvalue = null;
			}

			foreach (FieldInfo p in _Fields)
			{
				if (Common.SameText(p.Name, paramname))
				{
					field = p;
					p.SetValue(this, paramvalue);
				}
			}
			if (field == null)
			{
				throw new Exception("StoredProc " + this.GetProcName() + " Not Find Parameter " + paramname + " !");
			}
		}

		protected internal virtual string GetProcName()
		{
			ProcAttribute att = Attribute.GetCustomAttribute(Self, typeof(ProcAttribute)) as ProcAttribute;

			if (att != null)
			{
				return att.ProcName;
			}
			else
			{
				// Without the attribute, the type name minus its first character is used, so a
				// class named PGetOrder calls GetOrder.
				return Self.Name.Substring(1);//存储过程名称
			}
		}

		public int ReturnValue
		{
			get
			{
				return _ReturnValue;
			}
		}
	}
}
