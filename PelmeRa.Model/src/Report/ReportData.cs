using System.Data;

namespace PelmeRa.Model.Report
{
	/// <summary>
	/// 报表数据
	/// </summary>
	public class ReportData
	{
		/// <summary>
		/// 统计连接数
		/// </summary>
		public int TotalCount { get; set; }

		/// <summary>
		/// 数据列表
		/// </summary>
		public DataTable DataList { get; set; }


		/// <summary>
		/// 总计信息
		/// </summary>
		public DataTable TotalData { get; set; }

	}
}
