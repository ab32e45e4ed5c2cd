/*
 * Reads delivery entry lines for receiving: the summed actual quantity of one item on one delivery
 * sheet, and the distinct item id and barcode pairs on a sheet. Both queries bind their ids as
 * NVarChar parameters and run through the inherited Context.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Dal.Delivery
{
    /// <summary>
    /// 配送验收
    /// </summary>
    public class DeliveryReceivingDao : BaseDao
    {
        /// <summary>
        /// 获取配送单的实际送货数量
        /// </summary>
        /// <param name="SheetId">单据Id</param>
        /// <param name="ItemId">商品Id</param>
        public double getOrderQty(string SheetId, string ItemId)
        {
            string getOrderQty = "select Sum(ActualQty) from DeliveryEntry where SheetId=@SheetId and ItemId=@ItemId ";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@SheetId",SqlDbType.NVarChar),
                new SqlParameter("@ItemId",SqlDbType.NVarChar)};
            // A null id is bound as an empty string rather than as a null parameter value.
            parameters[0].Value = SheetId ?? "";
            parameters[1].Value = ItemId ?? "";
            // SUM over no matching rows gives SQL NULL, so the scalar may be null;
            // BaseUtil.VarToFloat turns whatever comes back into the double result.
            return BaseUtil.VarToFloat(Context.GetScalar(getOrderQty, parameters));
        }


        public IDataReader getItemlist(string SheetId)
        {
            string getOrderQty = "select Distinct itemid, barcode from DeliveryEntry where SheetId=@SheetId ";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@SheetId",SqlDbType.NVarChar)};
            parameters[0].Value = SheetId ?? "";
            // The reader is handed back unread, and the caller reads and disposes it.
            return Context.GetRecordReader(getOrderQty, parameters);
        }

    }
}
