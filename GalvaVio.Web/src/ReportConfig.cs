namespace GalvaVio.Web
{
	/// <summary>
	/// Describes one report; Id is the report code that ReportSetup rows reference through
	/// SysReportId.
	/// </summary>
	public class ReportConfig
	{
		/// <summary>
		/// 报表Id
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// 报表名称或标题
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// 链接菜单代码
		/// </summary>
		public string FuncNo { get; set; }

		/// <summary>
		/// 是否是组合报表
		/// </summary>
		public bool IsCustom { get; set; }

		/// <summary>
		/// 报表注释
		/// </summary>
		public string ReportTip { get; set; }
	}
}
