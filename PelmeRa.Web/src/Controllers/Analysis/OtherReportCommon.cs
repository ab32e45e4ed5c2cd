namespace PelmeRa.Web.Controllers.Page
{
    /// <summary>
    /// 其他报表的公共基类(进销存月汇总、用户日志等)：沿用 ReportController 的报表接口，
    /// 子类可重写 GetSysReportData 按自己的查询取数.
    /// </summary>
    public class OtherReportCommon : ReportController
    {
    }
}
