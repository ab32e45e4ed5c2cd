/*
 * Passes a role's workspace display mode through from RoleDao unchanged.
 */
using PelmeRa.Dal.SysManagement;

namespace PelmeRa.Bll.SysManagement
{
    public partial class RoleBiz
    {
        /// <summary>角色的工作台显示方式</summary>
        public virtual int GetShowWorkSpaceWay(string roleId)
        {
            return Get<RoleDao>().GetShowWorkSpaceWay(roleId);
        }
    }
}
