/*
 * Looks up items with ValuationFlag 1 or 2 by barcode and copies the rows into a detached
 * DataTable. The promotion variant first reads the store id from syssetting. It then left-joins
 * approved type 'ps' promotions whose date range covers the current time and that apply either to
 * all branches or to that store id, falling back to RetailPrice when none matches. The other
 * variant reports RetailPrice as PromotionPrice. Both pass their reader to ConvertTableFromReader.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.FreshGood
{
    /// <summary>
    ///  鲜活商品数据存取
    /// </summary>
    public class FreshGoodDao : BaseDao
    {
        public DataTable GetItemAvailPromotionPrice( string barcode)
        {
            // When the setting is absent this is an empty string, not null.
            string retailPOSBanchId = GetRetailPOSBanchId();
            // The store id is trimmed and wrapped in commas before searching BranchId, so an entry
            // is found only with commas on both sides, e.g. id 12 matches ',5,12,' but not
            // ',112,'. Items lacking a matching Supplier or ItemCls row are dropped by the inner
            // joins, and an item with several matching promotions appears once per promotion.
            string sql = "select ValuationFlag,item.Barcode as ItemScaleCode,item.Id as itemid,item.Barcode as barcode,item.Name as name,item.SubName as SubName,item.RetailPrice as retailprice,item.SupplierId as supplierid,supplier.Name as supplierName,item.ItemClsId,itemcls.Name as itemClsName, case when promotionprice IS null then item.RetailPrice\r\n                            when PromotionPrice IS not null then PromotionPrice end as 'PromotionPrice' from Item left outer join\r\n                            (select PromotionPrice,type,PromotionEntry.itemid from Promotion inner join PromotionEntry on promotion.Id=PromotionEntry.SheetId where type='ps' and ApproveFlag='1'  and (GETDATE()>=BeginDate and GETDATE()<=EndDate) and (BranchFlag='0' or (BranchFlag = '1' and charindex(','+rtrim(ltrim(@retailPOSBanchId))+',',BranchId) > 0))) as b\r\n                            on item.id=b.itemid\r\n                            inner join Supplier on  item.SupplierId=Supplier.Id\r\n                            inner join ItemCls on ItemCls.Id=item.ItemClsId\r\n                            where (item.ValuationFlag='1' or item.ValuationFlag='2') and barcode=" + SqlUtil.GetSQLValue(barcode);
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@retailPOSBanchId",SqlDbType.NVarChar)};
            parameters[0].Value = retailPOSBanchId;
            return ConvertTableFromReader(Context.GetRecordReader(sql, parameters));
        }


        public DataTable GetItemNoAvailPromotionPrice(string barcode)
        {
            // Without the promotion and supplier joins, PromotionPrice is just RetailPrice and no
            // supplier columns are returned.
            string sql = "select ValuationFlag,item.Barcode as ItemScaleCode,item.Id as itemid,item.Barcode as barcode,item.Name as name,item.SubName as SubName,item.RetailPrice as retailprice,item.ItemClsId,itemcls.Name as itemClsName, item.RetailPrice as 'PromotionPrice' \r\n                            from Item \r\n                            inner join ItemCls on ItemCls.Id=item.ItemClsId\r\n                            where (item.ValuationFlag='1' or item.ValuationFlag='2') and barcode=" + SqlUtil.GetSQLValue(barcode);
            return ConvertTableFromReader(Context.GetRecordReader(sql));
        }


        /// <summary>
        /// DataRecord from RecordReader to DataTable,Not ADO.NET
        /// </summary>
        /// <param name="reader">RecordReader</param>
        /// <returns>DataTable table</returns>
        public static DataTable ConvertTableFromReader(IDataReader reader)
        {
            DataTable target = new DataTable();
            target.Columns.Clear();

            // Columns come from the reader's schema, one per schema row, named and typed from
            // ColumnName and DataType.
            DataTable schemaTable = reader.GetSchemaTable();
            if (schemaTable != null)
            {
                for (int i = 0; i < schemaTable.Rows.Count; i++)
                {
                    DataRow schemaRow = schemaTable.Rows[i];
                    //在表中添加一列

                    DataColumn dataColumn = new DataColumn((String)schemaRow["ColumnName"], (Type)schemaRow["DataType"]);
                    target.Columns.Add(dataColumn);
                }

                while (reader.Read())
                {
                    //创建一新行。
                    DataRow newRow = target.NewRow();
                    // Values are copied by ordinal, matching the column order taken from the
                    // schema rows.
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        //给行赋指定列的值
                        newRow[i] = reader.GetValue(i);
                    }
                    target.Rows.Add(newRow); //在行集合中增加一行
                }
            }
            else //为执行存储过程返回数值用
            {
                // With no schema, as for a statement returning no result set, the table gets one
                // untyped RowsAffected column and a single row holding reader.RecordsAffected.
                DataColumn dataColumn = new DataColumn("RowsAffected");
                target.Columns.Add(dataColumn);
                DataRow affectedRow = target.NewRow(); //创建一新行。
                affectedRow[0] = reader.RecordsAffected;
                target.Rows.Add(affectedRow); //在行集合中增加一行
            }
            // Marks the added rows as Unchanged so the returned table reports no pending changes.
            target.AcceptChanges();
            return target;
        }


        /// <summary>
        /// 取门店Id
        /// </summary>
        /// <returns>string</returns>
        public string GetRetailPOSBanchId()
        {
            // A null scalar yields an empty string; any other value is returned through ToString.
            string sql = "select value from syssetting where id='Retail_POSBanchId'";
            object o = Context.GetScalar(sql);
            if (o != null)
            {
                return o.ToString();
            }
            else
            {
                return "";
            }
        }
    }
}
