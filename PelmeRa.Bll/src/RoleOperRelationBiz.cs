/*
 * Lists one operator's role relations by querying RoleOperRelation rows whose OperId equals
 * operId.
 */
using System.Collections.Generic;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 角色用户关系 业务逻辑
    /// </summary>
    public partial class RoleOperRelationBiz : EntityBiz<RoleOperRelationBiz, RoleOperRelation>
    {
        /// <summary>
        /// 操作员所属的角色（带角色名）
        /// </summary>
        public virtual List<RoleOperRelation> ListRoleByOper(string operId)
        {
            return Session.ListBy<RoleOperRelation>("OperId", operId);
        }
    }
}
