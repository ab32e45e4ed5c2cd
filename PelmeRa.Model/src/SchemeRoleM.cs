using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 角色提成模型
    /// </summary>
    [Desc("角色提成")]
    [Table("SchemeRole")]
    public class SchemeRoleM : Entity
    {
        /// <summary>
        /// 角色方案流水
        /// </summary>
        [PK]
        [Desc("FlowId")]
        public int FlowId { get; set; }
        /// <summary>
        /// 模式编码
        /// </summary>
        [Desc("模式编码")]
        public string SchemeModelId { get; set; }
        /// <summary>
        /// 角色id
        /// </summary>
        [Desc("角色编码")]
        public string RoleId { get; set; }
    }
}
