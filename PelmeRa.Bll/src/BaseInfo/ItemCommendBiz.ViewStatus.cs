/*
 * Checks whether an item is already recommended and adds or removes its view-status record for an
 * operator, each call going straight to ItemCommendDao.
 */
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    public partial class ItemCommendBiz
    {
        /// <summary>
        /// 商品是否已推荐
        /// </summary>
        public virtual bool IsExistBarcode(string itemId)
        {
            return Get<ItemCommendDao>().IsExistsItemCommend(itemId);
        }

        public virtual void AddItemViewStatus(string itemId, string operId)
        {
            Get<ItemCommendDao>().AddItemViewStatus(itemId, operId);
        }

        public virtual void DeleteItemViewStatus(string itemId)
        {
            Get<ItemCommendDao>().DeleteItemViewStatus(itemId);
        }
    }
}
