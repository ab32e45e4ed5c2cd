/*
 * Reads, deletes and updates ItemPic rows for an item id. Each query passes the id as a
 * SqlParameter, with null sent as an empty string.
 */
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 商品主图片(ItemPic: ItemId, 图片 ItemPicture, 详情图片路径 HTMLPric)数据持久化
    /// </summary>
    public partial class ItemPicDao : BaseDao
    {
        public byte[] LoadImage(string itemId)
        {
            object picobj = Context.GetScalar("select ItemPicture from ItemPic where ItemId=@ItemId",
                new SqlParameter("@ItemId", itemId ?? ""));
            // The as cast gives null when no row matches or the column holds DBNull, so callers
            // must handle null.
            return picobj as byte[];
        }

        public void Delete(string itemId)
        {
            Context.Execute("delete from ItemPic where ItemId=@ItemId", new SqlParameter("@ItemId", itemId ?? ""));
        }

        /// <summary>
        /// Returns the highest FlowId among the item's ItemPic rows; SQL max gives NULL when the
        /// item has none, and VarToFloat converts the result.
        /// </summary>
        public double GetFlowId(string itemId)
        {
            return BaseUtil.VarToFloat(Context.GetScalar("select max(FlowId) from ItemPic where ItemId=@ItemId",
                new SqlParameter("@ItemId", itemId ?? "")));
        }

        /// <summary>
        /// Sets the detail-picture path on every ItemPic row of the item; a null path is stored as
        /// an empty string.
        /// </summary>
        public void UpdateHTMLPric(string htmlPric, string itemId)
        {
            Context.Execute("update ItemPic set HTMLPric=@HTMLPric where ItemId=@ItemId",
                new SqlParameter("@HTMLPric", htmlPric ?? ""), new SqlParameter("@ItemId", itemId ?? ""));
        }
    }
}
