/*
 * Maps an approval template for one sheet type, adding the sheet name and two per-template
 * summaries of the branches listed for it in MultipleApproveBranch.
 */
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// Subquery c groups MultipleApproveBranch by TemplateId and concatenates with FOR XML PATH and
    /// STUFF. For branches named A and B with ids 01 and 02, the names build ',A,B' and STUFF drops
    /// the first character, giving 'A,B'; the ids build "','01','02", STUFF drops three characters
    /// and the outer quotes are added, giving "'01','02'". A template with no branch rows gets null
    /// for both.
    /// </summary>
    [Table("MultipleApproveTemplate")]
    [JoinTables(@" left join SysSheetTemplate b on b.SheetType= a.SheetType 
                   left join 
                    (
	                    select TemplateId
	                    ,STUFF((select ',' + Name from(
		                    select a.TemplateId,a.BranchId,b.Name
		                    from MultipleApproveBranch a 
		                    left join Branch b on b.Id=a.BranchId) t 
		                    where TemplateId = a.TemplateId for xml path('')),1,1,'') as BranchNames 
                            ,''''+STUFF((select ''',''' + BranchId from(
		                    select a.TemplateId,a.BranchId,b.Name
		                    from MultipleApproveBranch a 
		                    left join Branch b on b.Id=a.BranchId) t 
		                    where TemplateId = a.TemplateId for xml path('')),1,3,'')+'''' as BranchIds 
	                    from 
	                     MultipleApproveBranch a 
	                     group by TemplateId 
                    ) c on c.TemplateId= a.Id ")]
    [Desc("多级审核模板")]
    public class MultipleApproveTemplate : Entity
    {
        /// <summary>
        /// ID
        /// </summary>
        [Desc("ID"), PK()]
        public int ID { set; get; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string SheetType { get; set; }
        /// <summary>
        /// 单据类型名称
        /// </summary>
        [Desc("单据类型名称"), Derive("b.SheetName")]
        public string SheetTypeName { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        [Desc("模板名称")]
        public string Title { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Remark { get; set; }
        /// <summary>
        /// 适用机构范围标志
        /// </summary>
        [Desc("适用机构范围标志")]
        public string ScopeFlag { get; set; }
        /// <summary>
        /// 启用状态
        /// </summary>
        [Desc("启用状态"), CharBool(), Column("StatusFlag")]
        public bool StatusFlag { set; get; }
        /// <summary>
        /// 应用范围
        /// </summary>
        [Desc("应用范围"), Derive("c.BranchNames")]
        public string BranchNames { get; set; }
        /// <summary>
        /// 适用机构Id
        /// </summary>
        [Desc("适用机构Id"), Derive("c.BranchIds")]
        public string BranchIds { get; set; }
    }
}
