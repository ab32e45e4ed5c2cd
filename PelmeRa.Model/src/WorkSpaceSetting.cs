/*
 * Maps which functions appear on a role's workspace, with their display class.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// FuncName and FuncGroupId are not stored here; both are read from SysFunc through FuncId, and
    /// a FuncId with no SysFunc row leaves them null because the join is a left join.
    /// </summary>
    [Table("WorkSpaceSetting"), JoinTables(@"  left join SysFunc b on b.Id = a.FuncId")]
    [Desc("工作台设置表")]
    public class WorkSpaceSetting : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"), PK()]
        public string FlowId { get; set; }
        /// <summary>
        /// 角色编码
        /// </summary>
        [Desc("角色编码")]
        public string RoleId { get; set; }
        /// <summary>
        /// 功能项编码
        /// </summary>
        [Desc("功能项编号")]
        public string FuncId { get; set; }
        /// <summary>
        /// 工作台显示类
        /// </summary>
        [Desc("工作台显示类")]
        public string WorkSpaceCls { get; set; }
        /// <summary>
        /// 功能项名称
        /// </summary>
        [Desc("功能名称"), Derive("b.Name")]
        public string FuncName { get; set; }
        /// <summary>
        /// 功能组编码
        /// </summary>
        [Desc("功能组名称")]
        [Derive("b.FuncGroupId")]
        public string FuncGroupId { get; set; }
        
    }
}
