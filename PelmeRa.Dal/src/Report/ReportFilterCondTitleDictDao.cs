using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Report
{
    /// <summary>
    /// 统计分析查询条件标题自定义数据持久化
    /// </summary>
    public class ReportFilterCondTitleDictDao : BaseDao
    {
    }
}
