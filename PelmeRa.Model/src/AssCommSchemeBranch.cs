/*
 * One branch grant row in SheetBranchGrant, tied to a scheme by SheetId and SheetType; BranchName
 * is read from Branch, joined as alias b on BranchId.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("提成方案机构范围")]
    [Table("SheetBranchGrant")]
    [JoinTables("left join Branch b on a.BranchId = b.Id")]
    public class AssCommSchemeBranch : Entity
    {
        [PK]
        public int FlowId { get; set; }

        [Desc("提成方案编码")]
        public string SheetId { get; set; }

        [Desc("单据类型")]
        public string SheetType { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }
        
	}
}
