using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Report
{
    /// <summary>
    /// 统计分析列标题数据持久化
    /// </summary>
    public class ReportColTitleDict : BaseDao
    {
    }
}
