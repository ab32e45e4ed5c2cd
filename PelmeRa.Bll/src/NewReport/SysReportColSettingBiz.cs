/*
 * Clears or edits report column settings through SysReportColSettingDao. Settings are keyed by
 * report, branch region, view, search type, user and scope.
 */
using PelmeRa.Dal.NewReport;
using PelmeRa.Model;

namespace PelmeRa.Bll.NewReport
{
    /// <summary>
    /// 报表列设置(视图、方案) 业务逻辑
    /// </summary>
    public partial class SysReportColSettingBiz : EntityBiz<SysReportColSettingBiz, SysReportColSetting>
    {
        /// <summary>清除报表某视图(方案)下的列设置</summary>
        public virtual bool DeleteColSettingOfPage(string sysReportId, string branchRegionId, int viewId = 0, string searchType = "", string userId = "", string currScope = "")
        {
            // The optional arguments default to view 0 and empty strings and reach the Dao as
            // given, so a call with only two arguments targets view 0 with blank search type, user
            // and scope.
            return Get<SysReportColSettingDao>().DeleteColSettingOfPage(sysReportId, branchRegionId, viewId, searchType, userId, currScope);
        }

        /// <summary>改一列的显示设置</summary>
        public virtual void UpdateReportColSetting(string sysReportId, int viewId, string colName, int displayIndex, bool isVisible, bool isFrozen, string title, int width,
            int id, bool isPrintable, string branchRegionId, string userId, string searchType, string scope)
        {
            // All fourteen values are passed in the same order they arrive, so a reordering here
            // must match the Dao's signature.
            Get<SysReportColSettingDao>().UpdateReportColSetting(sysReportId, viewId, colName, displayIndex, isVisible, isFrozen, title, width, id, isPrintable, branchRegionId, userId, searchType, scope);
        }
    }
}
