using PelmeRa.Dal.BaseInfo;
using PelmeRa.Model.BaseInfo;
using ZalvoRa.Core;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 商品主图片 业务逻辑: one ItemPic row per item, looked up by ItemId (as VipPhotoBiz does
    /// for members).
    /// </summary>
    public partial class ItemPicBiz : EntityBiz<ItemPicBiz, ItemPic>
    {
        /// <summary>
        /// 商品的图片记录, 无则为null
        /// </summary>
        public virtual ItemPic SearchById(string itemId)
        {
            return Session.SearchBy<ItemPic>("ItemId", itemId);
        }

        public virtual double GetFlowId(string itemId)
        {
            return Get<ItemPicDao>().GetFlowId(itemId);
        }

        /// <summary>
        /// 图片字节存入记录(key = FlowId)
        /// </summary>
        public virtual void UpPicture(double key, byte[] bytes)
        {
            Session.SaveBlob<ItemPic>(key, "ItemPicture", bytes);
        }

        public virtual byte[] LoadPicture(string itemId)
        {
            return Get<ItemPicDao>().LoadImage(itemId);
        }

        /// <summary>
        /// 详情图片路径: overwrite replaces the item's list, else the path is added to it (';'-joined)
        /// </summary>
        public virtual void UpdateHTMLPric(string htmlPric, string itemId, bool overwrite)
        {
            if (!overwrite)
            {
                ItemPic pic = SearchById(itemId);
                string old = pic == null ? "" : BaseUtil.VarToStr(pic.HTMLPric);
                htmlPric = StrUtil.Link(old, ";", htmlPric);
            }
            Get<ItemPicDao>().UpdateHTMLPric(htmlPric, itemId);
        }

        /// <summary>
        /// 删除商品的图片记录(key = ItemId)
        /// </summary>
        public override void Delete(string itemId)
        {
            Get<ItemPicDao>().Delete(itemId);
        }
    }
}
