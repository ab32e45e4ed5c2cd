/*
 * Ties a report mapping key, Primarykey, to its function group, report group name, module and sort
 * value. The Calc members below describe one column of a mapped table.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
	/// 报表表映射
    /// </summary>
    [Table("ReportTableMapkey")]
    [Desc("报表表映射")]
	public class ReportTableMapkey : Entity 
    {
        [PK,Desc("Id")]
        public int Id { get; set; }
        
		[Desc("映射键值")]
		public string Primarykey { get; set; }
        
		[Desc("功能编码")]
		public string FuncGroup { get; set; }
        
		[Desc("报表功能名称")]
		public string ReportGroupName { get; set; }
        
		[Desc("模块编码")]
		public string SysModuleId { get; set; }
        
		/// <summary>
		/// Sort is a string, so ordering by it compares text: '10' comes before '9'.
		/// </summary>
		[Desc("排序")]
		public string Sort { get; set; }
        
		[Desc("备注")]
		public string Mome { get; set; }
        
		/// <summary>
		/// Every member from here to PrimaryKeyCol carries Calc. Together they give a column's
		/// name, code, link key, data type, table, join key, parent table and level, the same facts
		/// ReportCustomSetup stores for each column.
		/// </summary>
		[Desc("列名"),Calc]
		public string ColName { get; set; }
        
		[Desc("列编码"),Calc]
		public string ColCode { get; set; }
        
		[Desc("关联键"),Calc]
		public string MapKey { get; set; }
        
		[Desc("数据类型"),Calc]
		public string DbType { get; set; }
        
		[Desc("表名"),Calc]
		public string TableCode { get; set; }
        
		[Desc("连接键"),Calc]
		public string PrimaryMapkey { get; set; }
        
		[Desc("父级表"),Calc]
		public string ParentTableCode { get; set; }
        
		[Desc("级别"),Calc]
		public string TableLevel { get; set; }

        [Desc("关联表主键"), Calc]
        public string PrimaryKeyCol { get; set; }
        
        public ReportTableMapkey()
        {
        }
    }
}
