using PelmeRa.Model.Account;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// CustSettle 业务逻辑
    /// </summary>
    public partial class CustSettleBiz : EntityBiz<CustSettleBiz, CustSettle>
    {
    }
}
