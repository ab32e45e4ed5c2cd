/*
 * A lookup row that pairs a business document identifier, ConditionValue, with its display title
 * for report filters. The OrderBy attribute lists rows by conditionValue, and IntExtendOne and
 * StrExtendOne are spare columns.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
	/// <summary>
	/// 报表查询条件字典
    /// </summary>
    [Table("ReportFilterCondTitleDict")]
    [Desc("报表查询条件字典")]
    [OrderBy("conditionValue")]
	public class ReportFilterCondTitleDict : Entity 
    {
        [PK,Desc("ConditionTitleId")]
        public int ConditionTitleId { get; set; }
        
		[Desc("业务单据标识")]
		public string ConditionValue { get; set; }
        
		[Desc("业务单据名称")]
		public string ConditionTitle { get; set; }
        
		[Desc("备用Int类型字段")]
		public int IntExtendOne { get; set; }
        
		[Desc("备用String类型字段")]
		public string StrExtendOne { get; set; }
        
        public ReportFilterCondTitleDict()
        {
        }
    }
}
