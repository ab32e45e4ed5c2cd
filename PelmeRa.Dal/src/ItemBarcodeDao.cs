/*
 * Maintains the extra barcodes of an item in ItemBarcode, beside the main barcode held on the Item
 * row. The IsExist and IsEqual checks return the raw scalar from Context for the caller to
 * convert. InsertItemBarcode inserts without any check of its own, so duplicate detection rests on
 * those methods. The two DeleteItemBarcode overloads remove one barcode or all of an item's
 * barcodes, and GetItemStrByBarCode turns a barcode search into a quoted list of item ids.
 */
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    /// <summary>
    /// 商品条码表数据操作层接口类
    /// </summary>
    public class ItemBarcodeDao:BaseDao
    {
        /// <summary>
        /// 获取条码表
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        /// <returns>条码表</returns>
        public IDataReader GetItemBarcode(string ItemId)
        {
            string sql = "SELECT * FROM ItemBarcode WHERE ItemId = @ItemId ";
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? string.Empty) });
        }

        /// <summary>
        /// 判断条码是否存在
        /// </summary>
        /// <param name="flowid">流水号</param>
        /// <param name="ItemId">商品ID</param>
        /// <param name="Barcode">条码</param>
        /// <returns>条码数量</returns>
        public object IsExistBarcode(string flowid,string ItemId, string Barcode)
        {
            // An empty flowid becomes "0", so the <> test skips only a row whose flowid is 0. A
            // null flowid stays null and is bound as an empty string.
            flowid = flowid == "" ? "0" : flowid;
            
                // Counts this barcode on this item in ItemBarcode, skipping the row being edited,
                // plus a match with the item's main barcode. UNION removes duplicate rows, so
                // equal counts collapse: 1 and 1 sum to 1, 0 and 1 to 1, and 0 and 0 to 0. A
                // non-zero sum means the item already has the barcode.
                string sql = @" select sum(counts) from (
                                          SELECT COUNT(*) as counts FROM ItemBarcode WHERE ItemId = @ItemId and Barcode = @Barcode and flowid<>@FlowId 
                                          union 
                                          SELECT COUNT(*) as counts FROM Item WHERE Id = @ItemId and Barcode = @Barcode ) as t ";
            
            return Context.GetScalar(sql, new SqlParameter[] {
                new SqlParameter("@ItemId", ItemId ?? string.Empty),
                new SqlParameter("@Barcode", Barcode ?? string.Empty),
                new SqlParameter("@FlowId", flowid ?? string.Empty) });
        }

        /// <summary>
        /// 判断条码是否存在
        /// </summary>
        /// <param name="barcode">条码</param>
        /// <returns>条码数量</returns>
        public object IsExistAllBarcode(string barcode)
        {
            // Checks the barcode across all items. UNION ALL keeps both counts, so a barcode found
            // once on an Item row and once in ItemBarcode sums to 2.
            string sql = @" SELECT SUM(counts) from (
                                          SELECT COUNT(*) as counts FROM dbo.Item WHERE Barcode = @Barcode
                                          UNION ALL
                                          SELECT COUNT(*) as counts FROM ItemBarcode WHERE Barcode = @Barcode) t";
            return Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Barcode", barcode ?? string.Empty) });
        }

        /// <summary>
        /// 判断条码是否存同商品ID
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        /// <param name="Barcode">条码</param>
        /// <returns>数量</returns>
        public object IsEqualItem(string ItemId, string Barcode)
        {
            // Compares the barcode with item Ids, not with barcodes: a non-zero count means
            // another item's Id equals this barcode.
            string sql = "SELECT COUNT(*) FROM Item WHERE Id = @Barcode and Id <> @ItemId";
            return Context.GetScalar(sql, new SqlParameter[] {
                new SqlParameter("@Barcode", Barcode ?? string.Empty),
                new SqlParameter("@ItemId", ItemId ?? string.Empty) });
        }

        /// <summary>
        /// 删除条码表
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        /// <param name="Barcode">条码ID</param>
        public void DeleteItemBarcode(string ItemId, string Barcode)
        {
            // Removes one barcode of the item; the overload below removes all of them.
            string sql = "DELETE FROM ItemBarcode WHERE ItemId= @ItemId and Barcode = @Barcode ";
            Context.Execute(sql, new SqlParameter[] {
                new SqlParameter("@ItemId", ItemId ?? string.Empty),
                new SqlParameter("@Barcode", Barcode ?? string.Empty) });
        }

        /// <summary>
        /// 删除条码表
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        public void DeleteItemBarcode(string ItemId)
        {
            string sql = "DELETE FROM ItemBarcode WHERE ItemId= @ItemId";
            Context.Execute(sql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? string.Empty) });
        }
        
        /// <summary>
        /// 插入条码表
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        /// <param name="Barcode">条码ID</param>
        public void InsertItemBarcode(string ItemId, string Barcode)
        {
            string sql = "INSERT INTO ItemBarcode(ItemId,Barcode) VALUES(@ItemId,@Barcode)";
            Context.Execute(sql, new SqlParameter[] {
                new SqlParameter("@ItemId", ItemId ?? string.Empty),
                new SqlParameter("@Barcode", Barcode ?? string.Empty) });
        }

        /// <summary>
        /// 判断商品ID是否存在
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        public object SelectIsExistItem(string ItemId)
        {
            // The scalar is 1 when the item exists; no row is returned otherwise.
            string sql = "SELECT 1 FROM Item WHERE Id= @ItemId";
            return Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@ItemId", ItemId ?? string.Empty) });
        }

        /// <summary>
        /// 判断组合商品ID是否存在
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        public object SelectIsExistItemBarcode(string ItemId)
        {
            // The argument named ItemId is looked up as a Barcode in ItemBarcodeUnit.
            string sql = "SELECT 1 FROM dbo.ItemBarcodeUnit WHERE Barcode= @Barcode";
            return Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Barcode", ItemId ?? string.Empty) });
        }

        /// <summary>
        /// 通过条码获得商品串
        /// </summary>
        /// <param name="barcode">条码</param>
        public string GetItemStrByBarCode(string barcode)
        {
            // LIKE '%'+@Barcode matches barcodes ending with the input. FOR XML PATH('')
            // concatenates each right-trimmed ItemId after the three characters ',' and STUFF
            // deletes the first three, so items A and B give A','B, which becomes a quoted list
            // once wrapped in outer quotes. Characters such as & come back XML-escaped.
            string sql = @"select stuff((SELECT ''','''+rtrim(ItemId) FROM dbo.ItemBarcode WHERE Barcode like '%'+@Barcode  for xml path ('')),1,3,'')";
            return BaseUtil.VarToStr( Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@Barcode", barcode ?? string.Empty) }));
        }
    }
}
