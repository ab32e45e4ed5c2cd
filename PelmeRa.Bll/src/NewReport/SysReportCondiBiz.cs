using PelmeRa.Model.NewReport;

namespace PelmeRa.Bll.NewReport
{
    /// <summary>
    /// 报表查询条件 业务逻辑
    /// </summary>
    public partial class SysReportCondiBiz : EntityBiz<SysReportCondiBiz, SysReportCondi>
    {
    }
}
