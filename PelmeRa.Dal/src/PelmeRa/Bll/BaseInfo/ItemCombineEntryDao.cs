/*
 * Reads the child items of a combined item, with each child's quantity, item data, unit name and
 * prices, as a reader in entry order.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 组合商品子商品数据持久化 (命名空间随调用方 ItemCombineEntryBiz 的 using)
    /// </summary>
    public class ItemCombineEntryDao : BaseDao
    {
        /// <summary>
        /// 组合商品的子商品及数量、价格
        /// </summary>
        public IDataReader GetChildItems(string parentId)
        {
            // The left joins keep a child row even when its item or unit is missing. Those columns
            // then come back null.
            string sql = @"select a.FlowId,a.CombineId,a.ItemId,a.ItemQty,b.Barcode,b.Name,c.Name as UnitName,b.Size,b.PurchasePrice,b.SalesPrice,b.RetailPrice,b.ValuationFlag
                             from ItemCombineEntry a left join Item b on b.Id=a.ItemId left join Unit c on c.Id=b.UnitId
                            where a.CombineId=@CombineId order by a.FlowId";
            // A null id is sent as an empty string, so the parameter always carries a value.
            return this.Context.GetRecordReader(sql, new SqlParameter("@CombineId", parentId ?? string.Empty));
        }
    }
}
