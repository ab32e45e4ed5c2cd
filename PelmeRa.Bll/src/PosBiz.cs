/*
 * Checks cash registers for duplicate hardware identifiers or register numbers within a branch,
 * and counts AI-enabled registers through PosDao.
 */
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 收银机 业务逻辑
    /// </summary>
    public partial class PosBiz : EntityBiz<PosBiz, Pos>
    {
        /// <summary>
        /// 机构内是否有别的收银机已用此硬件标识
        /// </summary>
        public virtual bool IsExitsIp(string flowId, string loginIp, string branchId)
        {
            // "BranchId;LoginIP" pairs with the two values in order. A match counts only if its
            // FlowId differs from flowId, so a record found under its own FlowId is not a
            // duplicate of itself.
            return Session.ListBy<Pos>("BranchId;LoginIP", BaseUtil.VarToStr(branchId), BaseUtil.VarToStr(loginIp))
                .Any(p => p.FlowId != BaseUtil.VarToInt(flowId));
        }

        /// <summary>
        /// 机构内是否有别的收银机已用此机号
        /// </summary>
        public virtual bool IsExitsPosId(string flowId, string posId, string branchId)
        {
            // Same rule keyed on BranchId and POSId.
            return Session.ListBy<Pos>("BranchId;POSId", BaseUtil.VarToStr(branchId), BaseUtil.VarToStr(posId))
                .Any(p => p.FlowId != BaseUtil.VarToInt(flowId));
        }

        /// <summary>
        /// 已启用慧眼AI的收银机数
        /// </summary>
        public virtual int AIAuthCount()
        {
            return Get<PosDao>().AIAuthCount();
        }
    }
}
