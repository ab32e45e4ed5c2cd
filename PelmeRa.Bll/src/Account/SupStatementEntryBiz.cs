using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 供应商对账单明细 业务逻辑
    /// </summary>
    public partial class SupStatementEntryBiz : EntityBiz<SupStatementEntryBiz, SupStatementEntry>
    {
    }
}
