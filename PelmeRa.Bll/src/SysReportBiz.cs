/*
 * Answers whether a report's settings have been initialized by delegating to MiscDao; this layer
 * adds no logic of its own.
 */
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 系统报表 业务逻辑
    /// </summary>
    public partial class SysReportBiz : EntityBiz<SysReportBiz, SysReport>
    {
        /// <summary>
        /// 报表设置是否已初始化
        /// </summary>
        public virtual bool IsExistReportInit(string reportId)
        {
            return Get<MiscDao>().IsExistReportInit(reportId);
        }
    }
}
