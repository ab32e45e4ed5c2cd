using PelmeRa.Model.SysManagement;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 系统日志 业务逻辑
    /// </summary>
    public partial class SysLogBiz : EntityBiz<SysLogBiz, SysLog>
    {
    }
}
