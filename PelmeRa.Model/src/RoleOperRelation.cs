using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 角色用户关系表 
    /// </summary>
    [Desc("角色用户关系表"), Table("RoleOperRelation"), JoinTables(@" left join Role b on b.Id = a.RoleId 
                   left join Operator c on c.Id = a.OperId")]
    public class RoleOperRelation : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK()]
        [Derive("FlowId")]
        public string FlowId { set; get; }
        /// <summary>
        /// 角色编码
        /// </summary>
        [Desc("角色编码")]
        public string RoleId { set; get; }
        /// <summary>
        /// 角色名称
        /// </summary>
        [Desc("角色名称"), Derive("b.Name")]
        public string RoleName { set; get; }
        /// <summary>
        /// 用户编码
        /// </summary>
        [Desc("用户编码")]
        public string OperId { set; get; }
        /// <summary>
        /// 用户名称
        /// </summary>
        [Desc("用户名称"), Derive("c.Name")]
        public string OperName { set; get; }
    }
}
