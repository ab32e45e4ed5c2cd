/*
 * Reads online users from the Operator table, adding branch, role and department names through
 * left joins.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("在线用户")]
    [Table("Operator"), JoinTables(@" left join Branch b on b.Id = a.BranchId 
                   left join Role c on c.Id = a.RoleId
                   left join Department e on e.Id = a.DepartmentId")]
    public class OnlineOperator : Entity
    {
        /// <summary>
        /// The key is a row-number expression rather than the operator Id.
        /// </summary>
        [PK()]
        [Derive("RowNum")]
        public string RowNum { set; get; }

        /// <summary>
        /// Login time is kept as text, not DateTime.
        /// </summary>
        [Desc("登录时间")]
        public string LoginDateTime { set; get; }

        [Desc("登录IP")]
        public string LoginIP { set; get; }

        [Desc("用户编码")]
        public string Id { set; get; }

        [Desc("姓名")]
        public string Name { set; get; }

        /// <summary>
        /// Null when the branch id finds no match.
        /// </summary>
        [Desc("所属机构名称"), Derive("b.Name")]
        public string BranchName { set; get; }

        [Desc("所属部门名称"), Derive("e.Name")]
        public string DepartmentName { set; get; }
        
        [Desc("角色名称"), Derive("c.Name")]
        public string RoleName { set; get; }
    }
}
