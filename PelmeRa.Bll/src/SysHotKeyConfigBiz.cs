/*
 * Checks whether a cashier hotkey name is already used by another function. It returns the DAO's
 * count, so any value above zero means the name is taken.
 */
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 收银快捷键 业务逻辑
    /// </summary>
    public partial class SysHotKeyConfigBiz : EntityBiz<SysHotKeyConfigBiz, SysHotKeyConfig>
    {
        /// <summary>
        /// 别的功能已用此键名的个数
        /// </summary>
        public virtual int IsExitsKeyName(string funcId, string keyName)
        {
            return Get<SysHotKeyConfigDao>().IsExitsKeyName(funcId, keyName);
        }
    }
}
