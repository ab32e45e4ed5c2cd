/*
 * Checks whether a member trait name is already held by a different trait.
 */
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 会员特性(行业) 业务逻辑
    /// </summary>
    public partial class VipTradeBiz : EntityBiz<VipTradeBiz, VipTrade>
    {
        /// <summary>
        /// 其他特性是否已用此名称
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            VipTrade trade = Session.SearchBy<VipTrade>("Name", new object[] { BaseUtil.VarToStr(name) });
            // A found row with an empty id is ignored, and ids compare case-insensitively, so
            // editing "t1" under id "T1" gives false.
            return trade != null && BaseUtil.VarToStr(trade.Id) != "" && BaseUtil.VarToStr(trade.Id).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }
    }
}
