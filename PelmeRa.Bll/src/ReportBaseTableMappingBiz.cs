using LanteTec.Bll;
using PelmeRa.Dal;

using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>报表基本表表对应关系的业务逻辑类。</summary>
    public class ReportBaseTableMappingBiz : EntityBiz<ReportBaseTableMappingBiz, PelmeRa.Model.BaseTableMapping>
    {

    }
}
