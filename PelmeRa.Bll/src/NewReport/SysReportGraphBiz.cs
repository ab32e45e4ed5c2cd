using PelmeRa.Model;

namespace PelmeRa.Bll.NewReport
{
    /// <summary>
    /// 报表图形 业务逻辑
    /// </summary>
    public partial class SysReportGraphBiz : EntityBiz<SysReportGraphBiz, SysReportGraph>
    {
    }
}
