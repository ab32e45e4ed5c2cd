using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Dal.Cash;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 门店支出单明细 业务逻辑类。
    /// </summary>
    public class StorePayEntryBiz : EntityBiz<StorePayEntryBiz, StorePayEntry>
    {
    }
}
