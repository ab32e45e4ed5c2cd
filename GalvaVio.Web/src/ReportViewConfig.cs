using System;

namespace GalvaVio.Web
{
	/// <summary>
	/// 报表或明细的显示视图配置
	/// </summary>
	[Serializable]
	public class ReportViewConfig
	{
		/// <summary>
		/// 列表显示的字段，多个字段使用逗号分隔
		/// </summary>
		public string Columns { get; set; }

		/// <summary>
		/// 统计信息：字段代码;聚合函数：字段代码;聚合函数...
		/// </summary>
		public string ColumnStats { get; set; }
		
		/// <summary>
		/// 自定义字段信息
		/// </summary>
		public string CustomCaps { get; set; }

		/// <summary>
		/// Group columns for the view; grouping applies together with ShowDetailOfGroup, which says
		/// whether detail rows are kept under each group.
		/// </summary>
		public string Groups { get; set; }

		public bool ShowDetailOfGroup { get; set; }

		public string OrderBys { get; set; }

		public int FilterFlag { get; set; }

		/// <summary>
		/// Filter1 and Filter2 are combined according to FilterUnion, where 0 means And and 1 means
		/// Or.
		/// </summary>
		public ReportViewFilter Filter1 { get; set; }

		public ReportViewFilter Filter2 { get; set; }

		/// <summary>
		/// 筛选所有过滤条件的关系逻辑  0 And  1 Or
		/// </summary>
		public int FilterUnion { get; set; }
	}
}
