/*
 * Provides the department form's checks: whether a code is used, whether another department has a
 * name, and whether a department may be deleted. The delete check runs the CheckDelete procedure
 * with type "Department".
 */
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 部门 业务逻辑
    /// </summary>
    public partial class DepartmentBiz : EntityBiz<DepartmentBiz, Department>
    {
        public virtual bool IsExistId(string id)
        {
            // An id that is empty after VarToStr is never looked up and returns false.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<Department>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他部门是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            // SearchBy yields one department with that name, or null.
            Department d = Session.SearchBy<Department>("Name", new object[] { BaseUtil.VarToStr(name) });
            // No department with the name gives false; a match only clashes when its id differs,
            // compared without case.
            return d != null && BaseUtil.VarToStr(d.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>
        /// 部门未在业务中使用时可删除
        /// </summary>
        public virtual bool CheckDelete(string key)
        {
            CheckDelete cd = new CheckDelete();
            cd.Type = "Department";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // A RetParm of -1 from the procedure blocks deletion; any other value allows it.
            return cd.RetParm != -1;
        }
    }
}
