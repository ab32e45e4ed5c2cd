/*
 * Validates branch categories: whether a code exists, whether another category already has a name,
 * and whether the CheckDelete procedure reports the code as in use.
 */
using PelmeRa.Model.BaseInfo;
using ZalvoRa.Core;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 机构类别 业务逻辑
    /// </summary>
    public partial class BranchClsBiz : EntityBiz<BranchClsBiz, BranchCls>
    {
        public virtual bool IsExistId(string id)
        {
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(id)) && Session.Exists<BranchCls>(BaseUtil.VarToStr(id));
        }

        /// <summary>
        /// 其他类别是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            BranchCls c = Session.SearchBy<BranchCls>("Name", new object[] { BaseUtil.VarToStr(name) });
            // A name match counts only when its code differs case-insensitively from id, so saving
            // a category under its own current name passes.
            return c != null && BaseUtil.VarToStr(c.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;
            CheckDelete cd = new CheckDelete();
            cd.Type = "BranchCls";
            cd.KeyValue = key;
            Session.ExecProc(cd);
            // RetParm -1 means the code is referenced elsewhere. Any other value allows deletion.
            if (cd.RetParm == -1)
            {
                msg = "机构类别编码[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }
            return true;
        }
    }
}
