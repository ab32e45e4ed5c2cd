/*
 * Stores operator device-check settings and counts through SysMacAddrSettingDao. It derives from
 * DataBiz rather than EntityBiz and has no entity of its own.
 */
using PelmeRa.Dal;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 操作员设备校验设置 业务逻辑
    /// </summary>
    public partial class SysMacAddrSettingBiz : DataBiz<SysMacAddrSettingBiz>
    {
        /// <summary>
        /// 设置操作员(operIds)是否须校验设备, 及授权所属机构、备注
        /// </summary>
        public virtual void SaveMacAddrByOper(string operIds, string macType, string wId, string authBranchId, string authMemo)
        {
            // operIds and the other values are passed on as strings; splitting operIds is left to
            // the DAO.
            Get<SysMacAddrSettingDao>().SaveMacAddrByOper(operIds, macType, wId, authBranchId, authMemo);
        }

        /// <summary>
        /// 不在operIds中且无须校验设备的操作员数
        /// </summary>
        public virtual int GetTotalNotInIds(string operIds)
        {
            // The count is returned as the DAO computes it.
            return Get<SysMacAddrSettingDao>().GetTotalNotInIds(operIds);
        }
    }
}
