namespace GalvaVio.Web
{
	/// <summary>
	/// 列格式及显示字段配置
	/// </summary>
	public class ReportSetup
	{
		/// <summary>
		/// Id is a double rather than an integer, so equality comparisons on it are floating-point
		/// comparisons.
		/// </summary>
		public double Id { get; set; }

		/// <summary>
		/// 报表代码
		/// </summary>
		public string SysReportId { get; set; }

		/// <summary>
		/// 字段代码
		/// </summary>
		public string ColumnCode { get; set; }

		/// <summary>
		/// 字段描述
		/// </summary>
		public string ColumnDesc { get; set; }

		/// <summary>
		/// 表头或者字段标题
		/// </summary>
		public string ColumnHeader { get; set; }

		/// <summary>
		/// 排序号
		/// </summary>
		public int SortNo { get; set; }

		/// <summary>
		/// 显示标志
		/// </summary>
		public bool DisplayFlag { get; set; }

		/// <summary>
		/// 打印标志
		/// </summary>
		public bool PrintFlag { get; set; }

		/// <summary>
		/// 分类合计列标志
		/// </summary>
		public bool GroupcolumnFlag { get; set; }

		/// <summary>
		/// 数据库类型
		/// </summary>
		public string DbType { get; set; }

		/// <summary>
		/// 字段默认值
		/// </summary>
		public string DefaultValue { get; set; }

		/// <summary>
		/// 聚合函数
		/// </summary>
		public string AggregateFunc { get; set; }

		/// <summary>
		/// 脚注
		/// </summary>
		public string FooterText { get; set; }

		/// <summary>
		/// 格式化串
		/// </summary>
		public string FormatString { get; set; }

		/// <summary>
		/// 字段宽度
		/// </summary>
		public string Width { get; set; }

		/// <summary>
		/// 颜色
		/// </summary>
		public string Color { get; set; }

		/// <summary>
		/// 字体
		/// </summary>
		public string Font { get; set; }

		/// <summary>
		/// 文本样式, Normal , Bold , Italic , Strikeout , Underline
		/// </summary>
		public string Fontsize { get; set; }

		/// <summary>
		/// 文本对齐， Left , Center , Right
		/// </summary>
		public string Alignment { get; set; }

		/// <summary>
		/// Alignment 的显示
		/// </summary>
		public string AlignmentName { get; set; }

		/// <summary>
		///二级字段大标题
		/// </summary>
		public string ColumnHeaderCap2 { get; set; }

		/// <summary>
		/// 是否计算列
		/// </summary>
		public bool IsCalc { get; set; }

		/// <summary>
		/// 计算列表达式
		/// </summary>
		public string CalcExpr { get; set; }

		/// <summary>
		/// 显示条件
		/// </summary>
		public string IsVisibleChkStr { get; set; }

		/// <summary>
		/// 外部表条件及其显示字段集合
		/// </summary>
		public string CondiInfo { get; set; }

		/// <summary>
		/// 主键
		/// </summary>
		public string PrimaryKey { get; set; }

		/// <summary>
		/// 列号
		/// </summary>
		public int ColId { get; set; }

		/// <summary>
		/// 初始字段的ColumnCode
		/// </summary>
		public string DefaultColName { get; set; }

		/// <summary>
		/// 是否冻结列
		/// </summary>
		public bool IsFrozen { get; set; }

		/// <summary>
		/// 列提示文本
		/// </summary>
		public string Tip { get; set; }
	}
}
