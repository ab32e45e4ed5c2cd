using PelmeRa.Model.Account;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 客户结算单 业务逻辑
    /// </summary>
    public partial class CustSettleBiz : EntityBiz<CustSettleBiz, CustSettle>
    {
    }
}
