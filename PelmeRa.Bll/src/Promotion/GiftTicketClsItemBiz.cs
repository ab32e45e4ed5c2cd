/*
 * Replaces the applicable-range and gift lines of a gift-ticket class through
 * GiftTicketClsItemDao.
 */
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Bll.Promotion
{
    /// <summary>
    /// 礼券类别适用范围/礼品明细 业务逻辑
    /// </summary>
    public partial class GiftTicketClsItemBiz : EntityBiz<GiftTicketClsItemBiz, GiftTicketClsItem>
    {
        /// <summary>重写礼券类别的明细(list 为 null 时只清除)</summary>
        public virtual void SaveList(string giftTicketClsId, List<GiftTicketClsItem> list)
        {
            // The class id and the list go to the Dao together; the Dao decides how a null list is
            // handled.
            Get<GiftTicketClsItemDao>().SaveList(giftTicketClsId, list);
        }
    }
}
