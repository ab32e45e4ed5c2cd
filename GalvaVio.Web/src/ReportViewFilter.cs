/*
 * Holds one view filter condition: column, operator and comparison value.
 */
using System;

namespace GalvaVio.Web
{
	[Serializable]
	public class ReportViewFilter
	{
		public string Column { get; set; }

		public string OprWay { get; set; }

		public string OprValue { get; set; }
	}
}
