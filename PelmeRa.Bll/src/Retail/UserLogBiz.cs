using PelmeRa.Model.Retail;

namespace PelmeRa.Bll.Retail
{
    /// <summary>
    /// 收银操作日志 业务逻辑
    /// </summary>
    public partial class UserLogBiz : EntityBiz<UserLogBiz, UserLogM>
    {
    }
}
