using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 系统模块 业务逻辑 (隐藏模块设置)
    /// </summary>
    public partial class SysModuleBiz : EntityBiz<SysModuleBiz, SysModule>
    {
        /// <summary>
        /// 模块(ids, 逗号分隔的引号值)的隐藏标志置为hiddenFlag
        /// </summary>
        public virtual int UpdateSysModuleHiddenFlag(string hiddenFlag, string ids)
        {
            return Get<SysModuleDao>().UpdateSysModuleHiddenFlag(hiddenFlag, ids);
        }
    }
}
