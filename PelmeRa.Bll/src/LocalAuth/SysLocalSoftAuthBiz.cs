/*
 * Reads and updates the local software authorization records through SysLocalSoftAuthDao. Updates
 * run a statement the caller builds, and reads are returned as a DataTable.
 */
using System.Data;
using PelmeRa.Dal.LocalAuth;
using PelmeRa.Model.LocalAuth;
using ZalvoRa.Core;

namespace PelmeRa.Bll.LocalAuth
{
    /// <summary>
    /// 本地软件授权记录 业务逻辑
    /// </summary>
    public partial class SysLocalSoftAuthBiz : EntityBiz<SysLocalSoftAuthBiz, SysLocalSoftAuth>
    {
        /// <summary>
        /// 执行本地授权记录的更新语句
        /// </summary>
        public virtual void UpdateSysLocalAuth(string sql)
        {
            Get<SysLocalSoftAuthDao>().UpdateSysLocalAuth(sql);
        }

        /// <summary>
        /// 全部本地授权记录（Name、ShortName、Value、EncryKey、EncryIndex）
        /// </summary>
        public virtual DataTable GetSysLocalAuth()
        {
            // DbUtil.ConvertTable turns the Dao's result into the DataTable returned here.
            return DbUtil.ConvertTable(Get<SysLocalSoftAuthDao>().GetSysLocalAuth());
        }
    }
}
