using PelmeRa.Model;

namespace PelmeRa.Bll.NewReport
{
    /// <summary>
    /// 报表视图 业务逻辑
    /// </summary>
    public partial class SysReportViewBiz : EntityBiz<SysReportViewBiz, SysReportView>
    {
    }
}
