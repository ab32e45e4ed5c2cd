/*
 * Wraps SysMacAddrDao for device (MAC address) authorisation: the login check code, counts of
 * approved devices and of whitelisted operators, and whether an address is already registered.
 * Every method delegates straight to the DAO.
 */
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 设备(MAC地址)授权 业务逻辑
    /// </summary>
    public partial class SysMacAddrBiz : EntityBiz<SysMacAddrBiz, SysMacAddr>
    {
        /// <summary>
        /// 0 操作员无须校验设备, 1 设备未登记, 2 设备未审核 (see SysMacAddrDao)
        /// </summary>
        public virtual int ValidateRequireMacAddrByUser(string userId, string macAddr)
        {
            return Get<SysMacAddrDao>().ValidateRequireMacAddrByUser(userId, macAddr);
        }

        /// <summary>
        /// The count comes straight from the DAO; nothing is filtered here.
        /// </summary>
        public virtual int GetApprovedMacCount()
        {
            return Get<SysMacAddrDao>().GetApprovedMacCount();
        }

        public virtual int GetWhiteListOperatorCount()
        {
            return Get<SysMacAddrDao>().GetWhiteListOperatorCount();
        }

        /// <summary>
        /// ids is passed unchanged; deciding which rows it excludes is left to the DAO.
        /// </summary>
        public virtual int GetTotalNotInIds(string ids)
        {
            return Get<SysMacAddrDao>().GetTotalNotInIds(ids);
        }

        /// <summary>
        /// MAC地址是否已登记
        /// </summary>
        public virtual bool IsExistMacAddr(string macAddr)
        {
            // The same macAddr is passed as both arguments of GetMacAddrCount. Any count above
            // zero counts as registered.
            return Get<SysMacAddrDao>().GetMacAddrCount(macAddr, macAddr) > 0;
        }
    }
}
