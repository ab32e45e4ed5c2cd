/*
 * Role permission logic. Read queries go through RoleFuncGrantDao and come back as DataTables, the
 * per-role listing goes through the session, and writes update grant strings by flow Id.
 */
using System.Collections.Generic;
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 角色功能权限 业务逻辑
    /// </summary>
    public partial class RoleFuncGrantBiz : EntityBiz<RoleFuncGrantBiz, RoleFuncGrant>
    {
        /// <summary>
        /// 全部功能及角色的权限串，按returnType（Model、GroupInModule、FuncInGroup...）分组
        /// </summary>
        public virtual DataTable GetAllFunc(string roleId, string multiVersionType, string returnType, string custId)
        {
            // Reads through GetNotOwnFunc, passing true as its second argument.
            return DbUtil.ConvertTable(Get<RoleFuncGrantDao>().GetNotOwnFunc(roleId, true, multiVersionType, returnType, custId));
        }

        /// <summary>
        /// 角色（可多个）拥有的功能（菜单）
        /// </summary>
        public virtual DataTable GetOwnedFunc(string roleIds, string custId)
        {
            return DbUtil.ConvertTable(Get<RoleFuncGrantDao>().GetOwnedFunc(roleIds, custId));
        }

        /// <summary>
        /// 角色的全部功能权限记录
        /// </summary>
        public virtual List<RoleFuncGrant> List(string roleId)
        {
            return Session.ListBy<RoleFuncGrant>("RoleId", roleId);
        }

        /// <summary>
        /// 角色的全部权限置为允许(true)或禁止(false)
        /// </summary>
        public virtual int UpdateAllRoleFuncGrantAsAllow(string roleId, bool isAllCheck)
        {
            // One DAO call covers every grant of the role, and the int the DAO reports is returned
            // unchanged.
            return Get<RoleFuncGrantDao>().UpdateAllRoleFuncGrantAsAllow(roleId, isAllCheck);
        }

        /// <summary>
        /// 保存各记录的权限串
        /// </summary>
        public virtual void UpdateGrant(List<RoleFuncGrant> grants)
        {
            // Each record is written by FlowId with only its FuncGrant string, one DAO call per
            // record; the entity's other fields are not passed.
            foreach (RoleFuncGrant grant in grants)
            {
                Get<RoleFuncGrantDao>().Update(grant.FuncGrant, grant.FlowId);
            }
        }
    }
}
