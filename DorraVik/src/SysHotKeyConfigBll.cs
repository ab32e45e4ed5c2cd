/*
 * Loads and batch-saves keyboard hotkey configuration through SysHotKeyConfigDao. Each call uses a
 * new DAO, and the list passed to BatchUpdate goes through unchanged.
 */
using System.Collections.Generic;
using JalnoVo;
using MiraRen;

namespace DorraVik
{
    public class SysHotKeyConfigBll
    {
        /// <summary>
        /// 加载所有键盘配置数据
        /// </summary>
        /// <returns></returns>
        public List<SysHotKeyConfig> LoadAll()
        {
            SysHotKeyConfigDao dao = new SysHotKeyConfigDao();
            return dao.LoadAll();
        }

        /// <summary>
        /// 批量更新键盘配置数据
        /// </summary>
        /// <param name="hotKeyConfigs"></param>
        public void BatchUpdate(List<SysHotKeyConfig> hotKeyConfigs)
        {
            SysHotKeyConfigDao dao = new SysHotKeyConfigDao();
            dao.BatchUpdate(hotKeyConfigs);
        }
    }
}
