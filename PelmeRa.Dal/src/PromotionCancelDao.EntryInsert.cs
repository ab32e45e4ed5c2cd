/*
 * Inserts one entry row of a promotion cancel sheet, naming the item, barcode, item class or brand
 * that the row covers.
 */
using System.Data.SqlClient;
using LanteTec.Dal;
using PelmeRa.Model;

namespace PelmeRa.Dal
{
    public partial class PromotionCancelDao : BaseDao
    {
        /// <summary>
        /// 插入一行终止单商品明细(商品、条码、类别或品牌)
        /// </summary>
        public int InsertEntry(PromotionCancelEntry e)
        {
            // Only the five listed columns are written, so every other column takes the table's
            // default.
            string sql = @"INSERT INTO dbo.PromotionCancelEntry(SheetId,ItemId,Barcode,ItemClsId,BrandId)
                           VALUES(@SheetId,@ItemId,@Barcode,@ItemClsId,@BrandId)";
            // Each value is cast to object before ?? so that a null field is stored as an empty
            // string rather than left unsupplied. An entry for a class or brand is therefore
            // stored with an empty item and barcode.
            return Context.Execute(sql,
                new SqlParameter("@SheetId", (object)e.SheetId ?? string.Empty),
                new SqlParameter("@ItemId", (object)e.ItemId ?? string.Empty),
                new SqlParameter("@Barcode", (object)e.Barcode ?? string.Empty),
                new SqlParameter("@ItemClsId", (object)e.ItemClsId ?? string.Empty),
                new SqlParameter("@BrandId", (object)e.BrandId ?? string.Empty));
        }
    }
}
