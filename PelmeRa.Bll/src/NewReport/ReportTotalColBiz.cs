using PelmeRa.Model;

namespace PelmeRa.Bll.NewReport
{
    /// <summary>
    /// 报表合计列 业务逻辑
    /// </summary>
    public partial class ReportTotalColBiz : EntityBiz<ReportTotalColBiz, SysReportTotalCol>
    {
    }
}
