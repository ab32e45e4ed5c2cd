/*
 * Internal class with a public parameterless constructor and no fields, properties or methods.
 */
namespace GalvaVio.Web.Report
{
	internal class CGridViewMenuItem
	{
		public CGridViewMenuItem() { }
	}
}
