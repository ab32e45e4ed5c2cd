/*
 * Forwards report setup calls to ReportDao without conversion. The field query returns the DAO's
 * DataSet as it is, and the deletion passes reportId and the raw sqlFilter text through unchanged.
 */
using System.Data;
using PelmeRa.Dal.Report;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 报表设置 业务逻辑
    /// </summary>
    public partial class ReportSetupBiz : EntityBiz<ReportSetupBiz, SysReportSetup>
    {
        /// <summary>
        /// 查询收银日销售汇总表和支付方式表字段数据集
        /// </summary>
        public virtual DataSet GetPayAndPayment()
        {
            return Get<ReportDao>().GetPayAndPayment();
        }

        /// <summary>
        /// 删除匹配参数中的统计列
        /// </summary>
        public virtual void DeleteSysReportSetpByParams(string reportId, string sqlFilter)
        {
            Get<ReportDao>().DeleteSysReportSetupByParams(reportId, sqlFilter);
        }
    }
}
