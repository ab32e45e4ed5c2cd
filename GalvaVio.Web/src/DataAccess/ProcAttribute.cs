/*
 * Class-level attribute naming the stored procedure a StoredProc subclass calls; GetProcName
 * prefers it over the type name.
 */
using System;

namespace GalvaVio.Web.DataAccess
{
	/// <summary>
	/// 描述类：ProcAttribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public class ProcAttribute : Attribute
	{
		private string _ProcName;

		public string ProcName
		{
			get
			{
				return _ProcName;
			}
		}

		public ProcAttribute(string procname)
			: base()
		{
			_ProcName = procname;
		}
	}
}
