using LanteTec.Bll;
using PelmeRa.Dal;

using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>报表基本表字段表对应关系的业务逻辑类。</summary>
    public class ReportBaseColMappingBiz : EntityBiz<ReportBaseColMappingBiz, PelmeRa.Model.BaseColMapping>
    {
    }
}
