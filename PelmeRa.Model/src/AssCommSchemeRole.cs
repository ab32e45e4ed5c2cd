/*
 * One role grant row in SheetRoleGrant, tied to a scheme by SheetId and SheetType, with RoleName
 * read from Role joined as alias b on RoleId.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("提成方案角色范围")]
    [Table("SheetRoleGrant")]
    [JoinTables("left join Role b on a.RoleId = b.Id")]
    public class AssCommSchemeRole : Entity
    {
        [PK]
        public int FlowId { get; set; }

        [Desc("提成方案编码")]
        public string SheetId { get; set; }

        [Desc("单据类型")]
        public string SheetType { get; set; }

        [Desc("角色编码")]
        public string RoleId { get; set; }
        [Desc("角色名称")]
        [Derive("b.Name")]
        public string RoleName { get; set; }
    }
}
