/*
 * Looks up units of measure and an item's units. These are the base unit on Item, the delivery,
 * purchase and sales units with their factors, and extra units with barcodes and factors in
 * ItemBarcodeUnit, taken in FlowId order when several match. The three factor getters share one
 * query that differs only in the Item column it checks.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 计量单位数据持久化
    /// </summary>
    public class UnitDao : BaseDao
    {
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        public IDataReader GetUnitInfo(string strUnitName)
        {
            return this.Context.GetRecordReader("select Id,Name from Unit where Name=@Name", CreateParameter("@Name", strUnitName));
        }

        /// <summary>
        /// 下一个数字单位编码(现有数字编码最大值加一)
        /// </summary>
        public int GetMaxId()
        {
            // Only whole-number ids count, meaning numeric ids without a dot. The largest plus one
            // is returned, or 1 when there is none.
            return BaseUtil.VarToInt(this.Context.GetScalar("select isnull(max(cast(Id as int)),0)+1 from Unit where isnumeric(Id)=1 and charindex('.',Id)=0"));
        }

        public string GetDeliveryUnitByItemid(string Itemid)
        {
            return BaseUtil.VarToStr(this.Context.GetScalar("select DeliveryUnit from Item where Id=@ItemId", CreateParameter("@ItemId", Itemid))).Trim();
        }

        /// <summary>
        /// 配送单位; 未设配送单位时取第一个多条码单位, 再无则取基本单位
        /// </summary>
        public string GetDeliveryOrItemBarcodeUnitByItemid(string Itemid)
        {
            // A null or blank DeliveryUnit counts as unset. In that case the extra unit with the
            // lowest FlowId is used, and failing that the base UnitId.
            string sql = @"select isnull(nullif(rtrim(a.DeliveryUnit),''),isnull((select top 1 UnitId from ItemBarcodeUnit where ItemId=a.Id order by FlowId),a.UnitId))
                             from Item a where a.Id=@ItemId";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, CreateParameter("@ItemId", Itemid))).Trim();
        }

        public double GetDeliveryUnitFactor(string Itemid, string DeliveryUnit)
        {
            return GetUnitFactor("DeliveryUnit", Itemid, DeliveryUnit);
        }

        public double GetPurchaseUnitFactor(string itemid, string purchaseUnit)
        {
            return GetUnitFactor("PurchaseUnit", itemid, purchaseUnit);
        }

        public double GetSalesUnitFactor(string itemid, string salesUnit)
        {
            return GetUnitFactor("SalesUnit", itemid, salesUnit);
        }

        /// <summary>
        /// 基本单位为1; 商品档案中该用途的单位取档案系数; 否则取多条码单位的系数; 都没有时为1
        /// </summary>
        private double GetUnitFactor(string unitColumn, string itemId, string unitId)
        {
            // The column name is spliced into the SQL, and each caller in this class passes a
            // fixed name. The cases are tried in order. For example, base unit "PCS", DeliveryUnit
            // "BOX" with DeliveryUnitFactor 12 and an extra unit "CASE" at 24 give 1 for PCS, 12
            // for BOX, 24 for CASE and 1 for any other unit. A null stored factor also counts as
            // 1.
            string sql = @"select case when rtrim(a.UnitId)=rtrim(@UnitId) then 1
                                       when rtrim(a." + unitColumn + ")=rtrim(@UnitId) then isnull(a." + unitColumn + @"Factor,1)
                                       else isnull((select top 1 UnitFactor from ItemBarcodeUnit where ItemId=a.Id and UnitId=@UnitId order by FlowId),1) end
                             from Item a where a.Id=@ItemId";
            object value = this.Context.GetScalar(sql, CreateParameter("@ItemId", itemId), CreateParameter("@UnitId", unitId));
            // A null scalar is also treated as factor 1.
            return value == null ? 1 : BaseUtil.VarToFloat(value);
        }

        public string GetItemUnitByItemId(string itemId)
        {
            return BaseUtil.VarToStr(this.Context.GetScalar("select UnitId from Item where Id=@ItemId", CreateParameter("@ItemId", itemId))).Trim();
        }

        /// <summary>
        /// 商品某单位的条码: 基本单位取商品条码, 其它取多条码单位的条码
        /// </summary>
        public string GetBarcodeByUnitId(string ItemId, string UnitId)
        {
            // For a non-base unit with no ItemBarcodeUnit row the value is null.
            string sql = @"select case when rtrim(a.UnitId)=rtrim(@UnitId) then a.Barcode
                                       else (select top 1 Barcode from ItemBarcodeUnit where ItemId=a.Id and UnitId=@UnitId order by FlowId) end
                             from Item a where a.Id=@ItemId";
            return BaseUtil.VarToStr(this.Context.GetScalar(sql, CreateParameter("@ItemId", ItemId), CreateParameter("@UnitId", UnitId))).Trim();
        }

        public IDataReader GetItemBarcodeUnitId(string ItemId)
        {
            // The left join keeps extra units whose Unit record is missing, with a null UnitName.
            string sql = @"select a.UnitId,b.Name as UnitName,a.Barcode,a.UnitFactor from ItemBarcodeUnit a left join Unit b on b.Id=a.UnitId
                            where a.ItemId=@ItemId order by a.FlowId";
            return this.Context.GetRecordReader(sql, CreateParameter("@ItemId", ItemId));
        }
    }
}
