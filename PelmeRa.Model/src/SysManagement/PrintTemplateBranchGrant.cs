/*
 * Records a print template granted to a branch, keyed by TemplateId. The branch name is pulled
 * from Branch through the left join under alias b.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    [Table("PrintTemplateBranchGrant")]
    [JoinTables(@"  left join Branch b on b.Id = a.BranchId")]
    public class PrintTemplateBranchGrant : Entity
    {
        [PK]
        [Desc("模板编码")]
        public string TemplateId { get; set; }
        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }
    }
}
