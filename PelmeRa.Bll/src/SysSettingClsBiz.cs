/*
 * Serves the parameter query page with the setting categories and settings a user may see. Each
 * result is read through SysSettingClsDao and converted into a DataTable with DbUtil.ConvertTable.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 系统参数分类 业务逻辑 (参数查询页)
    /// </summary>
    public partial class SysSettingClsBiz : EntityBiz<SysSettingClsBiz, SysSettingCls>
    {
        /// <summary>
        /// 用户有权看的参数分类
        /// </summary>
        public virtual DataTable GetSettingClsByUserId(string userId)
        {
            return DbUtil.ConvertTable(Get<SysSettingClsDao>().GetSettingClsByUserId(userId));
        }

        /// <summary>
        /// 用户有权看的全部参数
        /// </summary>
        public virtual DataTable GetSettingSettingAllByUser(string userId)
        {
            return DbUtil.ConvertTable(Get<SysSettingClsDao>().GetSettingSettingAllByUser(userId));
        }
    }
}
