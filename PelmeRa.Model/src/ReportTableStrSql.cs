/*
 * Stores a user-defined report: its name and id, its SQL text in StrSql, the owning module and
 * function group, creator and modifier fields, and a menu URL. Module and group names come from
 * joins on SysModule as m and SysFuncGroup as g, and rows are listed newest Id first. The Calc
 * lists carry the report's chosen columns, column setups and query conditions alongside the row.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using PelmeRa.Model.NewReport;

namespace PelmeRa.Model
{
	/// <summary>
	/// 自定义报表
    /// </summary>
    [Table("ReportTableStrSql")]
    [Desc("自定义报表")]
    [Join("SysModule", "m", @"m.id = a.ModuleId")]
    [Join("SysFuncGroup", "g", @"g.id = a.FuncGroupId")]
    [OrderBy(" a.id desc ")]
	public class ReportTableStrSql : Entity 
    {
        [PK, Desc("Id")]
        public int Id { get; set; }

        [Desc("关联key")]
        public string Primarykey { get; set; }

        [Desc("所属模快")]
        public string ModuleId { get; set; }

        [Desc("所属模快名称"), Derive("m.Name")]
        public string ModuleName { get; set; }

        [Desc("所属功能组")]
        public string FuncGroupID { get; set; }

        /// <summary>
        /// With FuncGroupID '10' and Primarykey '5' this gives '10,5'; under SQL Server's default
        /// null handling, a null in either part makes the whole value null.
        /// </summary>
        [Desc("所属功能组和键值"), Derive("a.FuncGroupID + ',' + a.Primarykey")]
        public string FuncGroupIDAndPrimarykey { get; set; }

        [Desc("所属功能组名称"), Derive("g.Name")]
        public string FuncGroupName { get; set; }
        
		[Desc("自定义报表名称")]
		public string ReportName { get; set; }
        
		[Desc("自定义报表ID")]
		public string Reportid { get; set; }
        
		[Desc("sql语句")]
		public string StrSql { get; set; }
        
		[Desc("创建人")]
		public string Creater { get; set; }
        
		[Desc("创建时间")]
		public DateTime CreateDate { get; set; }
        
		[Desc("修改人")]
		public string Modify { get; set; }
        
		[Desc("修改时间")]
		public DateTime ModifyDate { get; set; }
        
		[Desc("备注")]
		public string Mome { get; set; }
        
		[Desc("备注")]
		public string IsValid { get; set; }
        
		[Desc("菜单")]
		public string FuncUrl { get; set; }

		[Desc("选择列"), Calc]
		public List<BaseColMapping> RptRelationCols { get; set; }

		/// <summary>
		/// The element type is the per-column ReportCustomSetup defined in this model.
		/// </summary>
		[Desc("数据列信息"), Calc]
		public List<ReportCustomSetup> ReportCustomSetupDetails { get; set; }

		[Desc("查询条件数据"), Calc]
		public List<SysReportCondi> SysReportCondiDetails { get; set; }

		[Desc("浏览"), Calc]
		public bool CanBrowse { get; set; }

        public ReportTableStrSql()
        {
        }
    }
}
