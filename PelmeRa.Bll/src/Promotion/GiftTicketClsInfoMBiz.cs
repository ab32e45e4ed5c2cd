/*
 * Numbering, usage and lookup operations for gift-ticket classes. Id and name checks use the
 * session; the others call GiftTicketClsInfoMDao.
 */
using System.Data;
using PelmeRa.Dal;
using PelmeRa.Model.Promotion;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Promotion
{
    /// <summary>
    /// 礼券类别 业务逻辑
    /// </summary>
    public partial class GiftTicketClsInfoMBiz : EntityBiz<GiftTicketClsInfoMBiz, GiftTicketClsInfoM>
    {
        /// <summary>新礼券类别编码</summary>
        public virtual string GetGiftTicketClsId()
        {
            return Get<GiftTicketClsInfoMDao>().GetGiftTicketClsId();
        }

        /// <summary>礼券类别是否已被使用</summary>
        public virtual bool IsUsed(string id)
        {
            return Get<GiftTicketClsInfoMDao>().IsUsed(id);
        }

        /// <summary>是否存在该编码的礼券类别</summary>
        public virtual bool IsExistId(string id)
        {
            // Primary-key lookup on the string form of id.
            return Session.Find<GiftTicketClsInfoM>(BaseUtil.VarToStr(id)) != null;
        }

        /// <summary>是否已有同名礼券类别</summary>
        public virtual bool IsExistName(string name)
        {
            // Any class already holding the name counts, including the one being edited.
            return Session.SearchKeyBy<GiftTicketClsInfoM>("Name", BaseUtil.VarToStr(name)) != null;
        }

        /// <summary>适用商品</summary>
        public virtual DataTable GetItemList(string id)
        {
            // These four list methods return the Dao's DataTable directly, without the
            // DbUtil.ConvertTable step other classes use.
            return Get<GiftTicketClsInfoMDao>().GetItemList(id);
        }

        /// <summary>适用品牌</summary>
        public virtual DataTable GetItemBrandList(string id)
        {
            return Get<GiftTicketClsInfoMDao>().GetItemBrandList(id);
        }

        /// <summary>适用商品类别</summary>
        public virtual DataTable GetItemClsList(string id)
        {
            return Get<GiftTicketClsInfoMDao>().GetItemClsList(id);
        }

        /// <summary>礼品券的礼品明细</summary>
        public virtual DataTable GetItemsTicketDataList(string id)
        {
            // Returns the gift detail table for class id.
            return Get<GiftTicketClsInfoMDao>().GetItemsTicketDataList(id);
        }
    }
}
