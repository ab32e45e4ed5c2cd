using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 系统功能 业务逻辑: a function's captions (FuncCaption, "浏览,新增,...") and the roles' grant
    /// strings (RoleFuncGrant.FuncGrant, one '1'/'0' per caption).
    /// </summary>
    public partial class SysFuncBiz : EntityBiz<SysFuncBiz, SysFunc>
    {
        /// <summary>
        /// 角色(可多个, ';'分隔)对功能的权限串, 多个角色按位合并
        /// </summary>
        public virtual string GetPowerOfRole(string roleNos, string funcId)
        {
            return Get<RoleFuncGrantDao>().GetFuncPower(roleNos, funcId);
        }

        /// <summary>
        /// 操作员是否有功能的某个按钮权限(按钮名在FuncCaption中的位置对应权限串的位置)
        /// </summary>
        public virtual bool GetFuncGrant(string operatorId, string funcId, string rightName)
        {
            DataTable dt = Get<RoleFuncGrantDao>().GetFuncGrant(operatorId, funcId);
            foreach (DataRow row in dt.Rows)
            {
                string grant = BaseUtil.VarToStr(row["FuncGrant"]);
                int index = System.Array.IndexOf(BaseUtil.VarToStr(row["FuncCaption"]).Split(','), rightName);
                if (index >= 0 && index < grant.Length && grant[index] == '1')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 业务类型对应的功能Id, 无对应时为null
        /// </summary>
        public virtual string GetFuncIdByBizType(string bizType)
        {
            return Get<RoleFuncGrantDao>().GetFuncIdByBizType(bizType);
        }
    }
}
