/*
 * Business layer for purchase plan entry rows, adding a delete keyed by sheet id through
 * PurchasePalnEntryDao.
 */
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>采购订单明细表的业务逻辑类。</summary>
    public class PurchasePalnEntryBiz : EntityBiz<PurchasePalnEntryBiz, PurchasePalnEntry>
    {
        public virtual void DeleteEntry(string sheetId)
        {
            Get<PurchasePalnEntryDao>().DeleteEntry(sheetId);
        }
    }
}
