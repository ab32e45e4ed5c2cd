/*
 * Provides the role form's checks: whether a code is used, whether another role has a name, and
 * whether a role may be deleted according to the CheckDelete procedure run with type "Role".
 */
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 角色 业务逻辑
    /// </summary>
    public partial class RoleBiz : EntityBiz<RoleBiz, Role>
    {
        public virtual bool IsExistId(string id)
        {
            // An id that is empty after VarToStr returns false without querying.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<Role>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他角色是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            Role r = Session.SearchBy<Role>("Name", new object[] { BaseUtil.VarToStr(name) });
            // A clash needs a role with that name whose id differs, compared without case.
            return r != null && BaseUtil.VarToStr(r.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>
        /// 角色未在业务中使用时可删除
        /// </summary>
        public virtual bool CheckDelete(string key)
        {
            CheckDelete cd = new CheckDelete();
            cd.Type = "Role";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // A RetParm of -1 blocks deletion; any other value allows it.
            return cd.RetParm != -1;
        }
    }
}
