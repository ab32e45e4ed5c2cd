/*
 * Holds one column's settings for the report named by SysReportId: header text, order, visibility,
 * print and grouping flags, aggregate, format, position, size, font and alignment. TableCode,
 * ColCode, PrimaryKey, ParentPrimaryKey, TableLevel and MapKey tie the column to a source table. A
 * column flagged IsCalc carries its formula in CalcExpr.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
	/// 报表设置信息
    /// </summary>
    [Table("ReportCustomSetup")]
    [Desc("报表设置信息")]
	public class ReportCustomSetup : Entity 
    {
        [PK,Desc("流水号")]
        public double Id { get; set; }
        
		[Desc("报表编码")]
		public string SysReportId { get; set; }
        
		[Desc("列名")]
		public string ColumnCode { get; set; }
        
		[Desc("列描述")]
		public string ColumnDesc { get; set; }
        
		[Desc("列标题")]
		public string ColumnHeader { get; set; }
        
		[Desc("排列顺序")]
		public double SortNo { get; set; }
        
		/// <summary>
		/// CharBool is applied to these three flags, while IsCalc below is a plain bool without it.
		/// </summary>
		[Desc("显示标识")]
		[CharBool]
		public bool DisplayFlag { get; set; }
        
		[Desc("打印标识")]
		[CharBool]
		public bool PrintFlag { get; set; }
        
		[Desc("分组标识")]
		[CharBool]
		public bool GroupcolumnFlag { get; set; }
        
		[Desc("数据类型")]
		public string DbType { get; set; }
        
		[Desc("缺省值")]
		public string DefaultValue { get; set; }
        
		[Desc("统计公式")]
		public string AggregateFunc { get; set; }
        
		[Desc("页脚说明")]
		public string FooterText { get; set; }
        
		[Desc("格式字符串")]
		public string FormatString { get; set; }
        
		/// <summary>
		/// Position, size, colour and font values are all strings, so any numeric use needs parsing
		/// first.
		/// </summary>
		[Desc("X 位置")]
		public string X { get; set; }
        
		[Desc("Y 位置")]
		public string Y { get; set; }
        
		[Desc("宽度")]
		public string Width { get; set; }
        
		[Desc("高度")]
		public string Height { get; set; }
        
		[Desc("颜色")]
		public string Color { get; set; }
        
		[Desc("字体")]
		public string Font { get; set; }
        
		[Desc("字体大小")]
		public string Fontsize { get; set; }
        
		[Desc("对齐方式")]
		public string Alignment { get; set; }

		/// <summary>
		/// Codes '0', '1' and '2' map to left, right and centre alignment; the CASE has no ELSE, so
		/// any other Alignment value yields NULL.
		/// </summary>
		[Desc("对齐方式"), Derive(@"(case Alignment
                        when '0' then '左对齐'
                        when '1' then '右对齐' 
                        when '2' then '居中对齐' 
                end)")]
		public string AlignmentName { get; set; }

		public string ColumnHeaderCap2 { get; set; }

		[Desc("是否是计算列")]
		public bool IsCalc { get; set; }
		[Desc("计算公式")]
		public string CalcExpr { get; set; }

		[Calc]
		public string IsVisibleChkStr { get; set;}

		[Desc("列CODE")]
		public string ColCode { get; set; }

		[Desc("表CODE")]
		public string TableCode { get; set; }

		[Desc("映射Key")]
		public string PrimaryKey { get; set; }

		[Desc("父级映射Key")]
		public string ParentPrimaryKey { get; set; }

		[Desc("级别")]
		public string TableLevel { get; set; }

		[Desc("映射Key")]
		public string MapKey { get; set; }

		
        
        public ReportCustomSetup()
        {
        }
    }
}
