using PelmeRa.Model;

namespace PelmeRa.Bll.NewReport
{
    /// <summary>
    /// 报表设置信息 业务逻辑
    /// </summary>
    public partial class SysReportSetupBiz : EntityBiz<SysReportSetupBiz, SysReportSetup>
    {
    }
}
