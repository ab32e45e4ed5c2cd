/*
 * Stores, lists and deletes picture entries of items in ItemPictures, by item id or by FlowId.
 * Every value is bound as a SqlParameter rather than placed in the SQL text.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 商品图片(ItemPictures)数据持久化
    /// </summary>
    public class ItemPicturesDao : BaseDao
    {
        /// <summary>
        /// Null values become an empty string, so every parameter has a value to send.
        /// </summary>
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        public void InsertItemPictures(string ItemId, string itemPicture)
        {
            this.Context.Execute("insert into ItemPictures(ItemId,ItemPicture) values(@ItemId,@ItemPicture)",
                CreateParameter("@ItemId", ItemId), CreateParameter("@ItemPicture", itemPicture));
        }

        public void delete(string ItemId)
        {
            DeleteFromItemId(ItemId);
        }

        public void DeleteFromItemId(string itemId)
        {
            this.Context.Execute("delete from ItemPictures where ItemId=@ItemId", CreateParameter("@ItemId", itemId));
        }

        public IDataReader GetAllItemPicturesFromItemId(string itemId)
        {
            // Rows come in ascending FlowId order.
            return this.Context.GetRecordReader("select FlowId,ItemId,ItemPicture from ItemPictures where ItemId=@ItemId order by FlowId",
                CreateParameter("@ItemId", itemId));
        }

        public void DeleteFromFlowIds(List<int> flowIds)
        {
            // A null or empty list returns at once, because "in ()" would be invalid SQL.
            if (flowIds == null || flowIds.Count == 0)
                return;
            // Each id gets its own numbered parameter: ids 7 and 9 become @FlowId0=7 and
            // @FlowId1=9, giving "FlowId in (@FlowId0,@FlowId1)".
            SqlParameter[] parameters = flowIds.Select((id, i) => new SqlParameter("@FlowId" + i, id)).ToArray();
            this.Context.Execute("delete from ItemPictures where FlowId in (" + string.Join(",", parameters.Select(p => p.ParameterName)) + ")", parameters);
        }
    }
}
