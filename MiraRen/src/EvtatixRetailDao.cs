/*
 * Stores and reads delivery orders in SQLite: one header row in EvtatixRetail, one
 * EvtatixRetailEntry row per order line, and a separate EvtatixItemMap table. InsertEvtatixRetail
 * asks InsertEvtatixRetailStr and InsertEvtatixRetailEntryStr for SQL text plus parameters, then
 * runs both inside one transaction and commits or rolls back. The readers build parameterised
 * SELECTs, adding optional filter clauses, and copy each column into EVTATIXRetail or
 * EVTATIXRetailEntry objects. Line rows link to their header only by repeating the header id, so
 * writes and reads must agree on that column. Order data goes through the _Sale helpers and item
 * mappings through the _Base helpers, all inherited from SQLiteHelper.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.Data;
using Quanerel.Core;
using System.Linq;
using VelleVel;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// 小订单
    /// </summary>
    public class EvtatixRetailDao : SQLiteHelper
    {

        /// <summary>
        /// Calls CreateConnectionString_Sale from the SQLiteHelper base once per instance, before
        /// any method here can run; the class declares no fields of its own.
        /// </summary>
        public EvtatixRetailDao()
        {
            CreateConnectionString_Sale();
        }

        /// <summary>
        /// Writes the header first, then all lines, in one transaction. It returns true only after
        /// the commit. Any exception from building or running either statement triggers a rollback
        /// and is rethrown, so the method never returns false. The header builder also rewrites
        /// xddretail.createDate, so the caller's object changes even when the insert later fails.
        /// </summary>
        public bool InsertEvtatixRetail(EVTATIXRetail xddretail)
        {
           // The same tran object is passed to both ExecuteNonQuery_Sale calls below.
           // CommitTransaction_Sale and RollbackTransaction_Sale take no argument, so tran is
           // never handed to them.
           SQLiteTransaction tran = GetTransaction_Sale();
           try
           {
               string saveretailStr = string.Empty;
               // The builder fills saveretailStr through ref and returns the parameters for its
               // named placeholders. The text and the list must be used together.
               List<SQLiteParameter> retailParam = InsertEvtatixRetailStr(xddretail, ref saveretailStr);
               ExecuteNonQuery_Sale(saveretailStr, tran, retailParam.ToArray());

               // A null orderItems stores a header with no lines. An empty list still enters this
               // branch: the loop in InsertEvtatixRetailEntryStr appends nothing, so empty SQL
               // text with no parameters is passed to ExecuteNonQuery_Sale.
               if (xddretail.orderItems != null)
               {
                   string saveretailEntryStr = string.Empty;
                   // All lines arrive as one string of several INSERT statements with
                   // index-suffixed parameter names, and a single call runs them.
                   List<SQLiteParameter> RetailEntryParam = InsertEvtatixRetailEntryStr(xddretail, ref saveretailEntryStr);
                   ExecuteNonQuery_Sale(saveretailEntryStr, tran, RetailEntryParam.ToArray());
               }

               // Reached only when both statements ran without throwing, so the header and its
               // lines are committed together.
               CommitTransaction_Sale();
               return true;
           }
           catch (Exception ex)
           {
               // Undoes the header insert when the line insert fails, then passes the exception on
               // to the caller.
               RollbackTransaction_Sale();
               throw ex;
           }
        }

        /// <summary>
        /// 语句插入小订单
        /// </summary>
        /// <param name="xddretail">小订单实体</param>
        /// <param name="result">生成语句</param>
        /// <returns></returns>
        public List<SQLiteParameter> InsertEvtatixRetailStr(EVTATIXRetail xddretail, ref string result)
        {
            // Builds the parameterised INSERT for one EvtatixRetail row. It sets result and returns
            // the matching parameters, one per named placeholder.
            List<SQLiteParameter> pms = new List<SQLiteParameter>();

            // The column list and the VALUES list are in the same order, and each column has a
            // placeholder of the same name. Adding a column takes three matching edits: the
            // column, the placeholder and a parameter below. OfflineMemo is written here but none
            // of the SELECTs in this class read it back.
            result = @"INSERT INTO EvtatixRetail (
                          actPlatformFee,
                          actShopFee,
                          caution,
                          createDate,
                          distance,
                          id,
                          isThirdShipping,
                          originalPrice,
                          packingFee,
                          packingNum,
                          payType,
                          platformServiceFee,
                          recipientAddress,
                          recipientName,
                          recipientPhone,
                          serialNumber,
                          shippingFee,
                          shopReceiptAmount,
                          specifiedDeliveryTime,
                          status,
                          taxerId,
                          thirdDaySeq,
                          thirdOrderId,
                          Total,
                          wmCode,
                          Sheet_status,
                          wmName,
                          type,
                          platformBearTotal,
                          platformMarkupTotal,
                          OfflineMemo
                      )
                      VALUES (
                          @actPlatformFee,
                          @actShopFee,
                          @caution,
                          @createDate,
                          @distance,
                          @id,
                          @isThirdShipping,
                          @originalPrice,
                          @packingFee,
                          @packingNum,
                          @payType,
                          @platformServiceFee,
                          @recipientAddress,
                          @recipientName,
                          @recipientPhone,
                          @serialNumber,
                          @shippingFee,
                          @shopReceiptAmount,
                          @specifiedDeliveryTime,
                          @status,
                          @taxerId,
                          @thirdDaySeq,
                          @thirdOrderId,
                          @Total,
                          @wmCode,
                          @Sheet_status,
                          @wmName,
                          @type,
                          @platformBearTotal,
                          @platformMarkupTotal,
                          @OfflineMemo
                      );";

            // SQLite binds these by parameter name, so the order of the list only matters for
            // readability. A placeholder with no matching parameter name would fail the insert.
            pms.Add(new SQLiteParameter("@actPlatformFee", xddretail.actPlatformFee));
            pms.Add(new SQLiteParameter("@actShopFee", xddretail.actShopFee));
            pms.Add(new SQLiteParameter("@caution", xddretail.caution));

            // createDate is normalised in three cases. Text that DateTime.TryParse accepts under
            // the current culture is kept exactly as given, not reformatted. A string of digits
            // only is read as milliseconds since 1970 and written as yyyy-MM-dd HH:mm:ss. Anything
            // else, including null or empty, becomes the current local time in that format. The
            // list query filters and sorts createDate as text against bounds in that same format.
            string createDate = xddretail.createDate;
            DateTime dt;
            if (!DateTime.TryParse(createDate, out dt))
            {
                long unixMillis;
                // Only reached when the value is not a date string. For example, "1500" passes
                // long.TryParse and becomes 1500 ms after local 1970-01-01 00:00:00.
                if (long.TryParse(createDate, out unixMillis))
                    createDate = GetUnixDateTime(unixMillis).ToString("yyyy-MM-dd HH:mm:ss");
                else
                    createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            // The entity is updated in place, so after the call the caller's object holds the
            // stored form of the date.
            xddretail.createDate = createDate;

            pms.Add(new SQLiteParameter("@createDate",xddretail.createDate));
            pms.Add(new SQLiteParameter("@distance", xddretail.distance));
            pms.Add(new SQLiteParameter("@id", xddretail.id));
            pms.Add(new SQLiteParameter("@isThirdShipping", xddretail.isThirdShipping));
            pms.Add(new SQLiteParameter("@originalPrice", xddretail.originalPrice));
            pms.Add(new SQLiteParameter("@packingFee", xddretail.packingFee));
            pms.Add(new SQLiteParameter("@packingNum", xddretail.packingNum));
            pms.Add(new SQLiteParameter("@payType", xddretail.payType));
            pms.Add(new SQLiteParameter("@platformServiceFee", xddretail.platformServiceFee));
            pms.Add(new SQLiteParameter("@recipientAddress", xddretail.recipientAddress));
            pms.Add(new SQLiteParameter("@recipientName", xddretail.recipientName));
            pms.Add(new SQLiteParameter("@recipientPhone", xddretail.recipientPhone));
            pms.Add(new SQLiteParameter("@serialNumber", xddretail.serialNumber));
            pms.Add(new SQLiteParameter("@shippingFee", xddretail.shippingFee));
            pms.Add(new SQLiteParameter("@shopReceiptAmount", xddretail.shopReceiptAmount));
            pms.Add(new SQLiteParameter("@specifiedDeliveryTime", xddretail.specifiedDeliveryTime));
            pms.Add(new SQLiteParameter("@status", xddretail.status));
            pms.Add(new SQLiteParameter("@taxerId", xddretail.taxerId));
            pms.Add(new SQLiteParameter("@thirdDaySeq", xddretail.thirdDaySeq));
            pms.Add(new SQLiteParameter("@thirdOrderId", xddretail.thirdOrderId));
            // The entity property is total, in lower case, while the column and placeholder are
            // Total.
            pms.Add(new SQLiteParameter("@Total", xddretail.total));
            pms.Add(new SQLiteParameter("@wmCode", xddretail.wmCode));
            // Every new header is stored with Sheet_status "0", whatever the entity holds. Only
            // UpdateSheetStatus changes it afterwards.
            pms.Add(new SQLiteParameter("@Sheet_status", "0"));
            pms.Add(new SQLiteParameter("@wmName", xddretail.wmName));
            pms.Add(new SQLiteParameter("@type", xddretail.type));
            pms.Add(new SQLiteParameter("@platformBearTotal", xddretail.platformBearTotal));
            pms.Add(new SQLiteParameter("@platformMarkupTotal", xddretail.platformMarkupTotal));
            // Last parameter; the count here must stay equal to the 31 placeholders in the SQL
            // above.
            pms.Add(new SQLiteParameter("@OfflineMemo", xddretail.OfflineMemo));

            return pms;
        }

        /// <summary>
        /// UNIX时间转换为Datetime类型
        /// </summary>
        /// <param name="unix"></param>
        /// <returns></returns>
        public DateTime GetUnixDateTime(long unix)
        {
            //创建一个时间，获取当前时间相差1970年的时间
            DateTime dt1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            //在获取的时间上面添加毫秒数
            return dt1970.AddMilliseconds(unix);
        }

        /// <summary>
        /// 语句插入小订单Detail
        /// </summary>
        /// <param name="xddretail">小订单实体</param>
        /// <param name="result">生成语句</param>
        /// <returns></returns>
        public List<SQLiteParameter> InsertEvtatixRetailEntryStr(EVTATIXRetail xddretail, ref string result)
        {
            // The result is appended to with +=, so the caller must pass in empty text, as
            // InsertEvtatixRetail does. The index suffix keeps parameter names unique across the
            // concatenated statements. For example, two items produce two INSERT statements and 22
            // parameters, @Id0 through @unit0 and @Id1 through @unit1.
            List<SQLiteParameter> pms = new List<SQLiteParameter>();

            // orderItems must not be null here, because reading Count on null throws.
            // InsertEvtatixRetail checks this before calling.
            for (int i = 0; i < xddretail.orderItems.Count; i++)
            {
                // The only braces in this text are {0}, which string.Format replaces with i. Any
                // literal brace added to this SQL would have to be doubled.
                result += string.Format(@"INSERT INTO EvtatixRetailEntry (
                               Id,
                               appFoodCode,
                               boxNum,
                               boxPrice,
                               cartId,
                               foodName,
                               foodProperty,
                               price,
                               Quantity,
                               Spec,
                               unit
                           )
                           VALUES (
                               @Id{0},
                               @appFoodCode{0},
                               @boxNum{0},
                               @boxPrice{0},
                               @cartId{0},
                               @foodName{0},
                               @foodProperty{0},
                               @price{0},
                               @Quantity{0},
                               @Spec{0},
                               @unit{0}
                           );",i);
                // Every line stores the header's id, not a per-line key. GetEvtatixRetailEntryList
                // finds all lines of an order through this column.
                pms.Add(new SQLiteParameter(string.Format("@Id{0}",i), xddretail.id));
                // Each value is read from orderItems[i], so the parameter index always matches the
                // statement built with the same i.
                pms.Add(new SQLiteParameter(string.Format("@appFoodCode{0}", i), xddretail.orderItems[i].appFoodCode));
                // boxNum is converted with BaseUtil.VarToInt before it is stored.
                // GetEvtatixRetailEntryList reads it back with VarToFloat.
                pms.Add(new SQLiteParameter(string.Format("@boxNum{0}", i), BaseUtil.VarToInt(xddretail.orderItems[i].boxNum)));
                pms.Add(new SQLiteParameter(string.Format("@boxPrice{0}", i), xddretail.orderItems[i].boxPrice));
                pms.Add(new SQLiteParameter(string.Format("@cartId{0}", i), xddretail.orderItems[i].cartId));
                pms.Add(new SQLiteParameter(string.Format("@foodName{0}", i), xddretail.orderItems[i].foodName));
                pms.Add(new SQLiteParameter(string.Format("@foodProperty{0}", i), xddretail.orderItems[i].foodProperty));
                pms.Add(new SQLiteParameter(string.Format("@price{0}", i), xddretail.orderItems[i].price));
                // The column is written as Quantity here and as quantity in the SELECT. SQLite
                // ignores case in column names, so both refer to the same column.
                pms.Add(new SQLiteParameter(string.Format("@Quantity{0}", i), xddretail.orderItems[i].quantity));
                pms.Add(new SQLiteParameter(string.Format("@Spec{0}", i), xddretail.orderItems[i].spec));
                pms.Add(new SQLiteParameter(string.Format("@unit{0}", i), xddretail.orderItems[i].unit));
            }
     
            // The list holds 11 parameters per item, in the order the statements were appended.
            return pms;
        }

        /// <summary>
        /// Sets Sheet_status on the header rows whose id matches and returns the count from
        /// ExecuteNonQuery_Sale. It uses the overload that takes no transaction argument.
        /// </summary>
        public int UpdateSheetStatus(string Id,string Status)
        {
            int result = 0;
            string sql = @"UPDATE EvtatixRetail
                                                            SET Sheet_status=@Status        
                                                            WHERE id=@Id ";
            List<SQLiteParameter> pms = new List<SQLiteParameter>();
            pms.Add(new SQLiteParameter("@Status", Status));
            pms.Add(new SQLiteParameter("@Id", Id));
            // Status is stored as given. Values are not checked against the comma list format that
            // GetEvtatixRetailList accepts.
            result = SQLiteHelper.ExecuteNonQuery_Sale(sql, pms.ToArray());
            return result;
        }

        /// <summary>
        /// 获取小订单列表
        /// </summary>
        /// <returns></returns>
        public List<EVTATIXRetail> GetEvtatixRetailList(string Sheet_status, string id = "", string BeginDate = "", string EndDate = "", string txtFilter = "")
        {
            // Each optional filter adds a parameter and a clause under the same IsNullOrEmpty
            // test, so the two always appear together. A filter that is null or empty is left out,
            // not matched against empty text.
            List<EVTATIXRetail> xdRetails = new List<EVTATIXRetail>();
            List<SQLiteParameter> pms = new List<SQLiteParameter>();
            if (!string.IsNullOrEmpty(id))
                pms.Add(new SQLiteParameter("@id", id));
            // Begin and end times are added to a bare date so the whole day range is covered. Both
            // comparisons below are strict, so a row stamped exactly at D 00:00:00 on the begin
            // day, or at 23:59:59 on the end day, is not returned.
            if (!string.IsNullOrEmpty(BeginDate))
                pms.Add(new SQLiteParameter("@BeginDate", BeginDate + " 00:00:00"));
            if (!string.IsNullOrEmpty(EndDate))
                pms.Add(new SQLiteParameter("@EndDate", EndDate + " 23:59:59"));
            // txtFilter is wrapped in % so LIKE finds it anywhere in the field. A % or _ typed by
            // the user also acts as a wildcard.
            if (!string.IsNullOrEmpty(txtFilter))
                pms.Add(new SQLiteParameter("@txtFilter", "%" + txtFilter + "%"));
            string sheetStatusClause = "";
            // Sheet_status may hold several values separated by commas. Each value gets its own
            // parameter, so no value text is ever spliced into the SQL.
            if (!string.IsNullOrEmpty(Sheet_status))
            {
                string[] statuses = Sheet_status.Split(',');
                List<string> statusNames = new List<string>();
                for (int i = 0; i < statuses.Length; i++)
                {
                    string name = "@Sheet_status" + i;
                    statusNames.Add(name);
                    // Spaces are trimmed first, then quotes. For example, "0, '1'" splits into "0"
                    // and " '1'" and yields @Sheet_status0="0" and @Sheet_status1="1". The clause
                    // becomes "and Sheet_status IN (@Sheet_status0,@Sheet_status1)".
                    pms.Add(new SQLiteParameter(name, statuses[i].Trim().Trim('\'', '"')));
                }
                // A trailing comma leaves an empty last value, which still gets a parameter and
                // can only match rows whose Sheet_status is empty text.
                sheetStatusClause = " and Sheet_status IN (" + string.Join(",", statusNames.ToArray()) + ")";
            }
            // where 1=1 lets every optional clause start with " and". Results are ordered by
            // createDate as text, newest first. This matches time order only for values stored in
            // the yyyy-MM-dd HH:mm:ss form. The column list and the mapping below are repeated in
            // GetEVTATIXRetail and GetEVTATIXRetailById, so a change to a column must be made in
            // all three.
            string sql = @"   SELECT actPlatformFee,
                                       actShopFee,
                                       caution,
                                       createDate,
                                       distance,
                                       id,
                                       isThirdShipping,
                                       originalPrice,
                                       packingFee,
                                       packingNum,
                                       payType,
                                       platformServiceFee,
                                       recipientAddress,
                                       recipientName,
                                       recipientPhone,
                                       serialNumber,
                                       shippingFee,
                                       shopReceiptAmount,
                                       ifnull(specifiedDeliveryTime,'') specifiedDeliveryTime,
                                       status,
                                       taxerId,
                                       thirdDaySeq,
                                       thirdOrderId,
                                       Total,
                                       wmCode,
                                       Sheet_status,
                                       wmName,
                                       type,
                                       platformBearTotal,
                                       platformMarkupTotal
                                FROM EvtatixRetail where 1=1 "
                                + sheetStatusClause
                                + (string.IsNullOrEmpty(id) ? "" : " and id =@id")
                                + (string.IsNullOrEmpty(BeginDate) ? "" : " and createDate >@BeginDate")
                                + (string.IsNullOrEmpty(EndDate) ? "" : " and createDate <@EndDate")
                                + (string.IsNullOrEmpty(txtFilter) ? "" : " and (Id like @txtFilter or recipientPhone like @txtFilter or recipientName like @txtFilter )")
                                + " order by createDate desc;";
            // The using block disposes the reader even if a conversion below throws partway
            // through the rows.
            using (IDataReader idr = SQLiteHelper.ExecuteReader_Sale(sql, pms.ToArray()))
            {
                while (idr.Read())
                {
                    EVTATIXRetail xdRetail = new EVTATIXRetail();
                    // Only actPlatformFee and actShopFee go through GetString before VarToFloat;
                    // the other numeric columns are passed to BaseUtil directly.
                    xdRetail.actPlatformFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(idr["actPlatformFee"]));
                    xdRetail.actShopFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(idr["actShopFee"]));
                    xdRetail.caution = SQLiteHelper.GetString(idr["caution"]);
                    xdRetail.createDate = SQLiteHelper.GetString(SQLiteHelper.GetString (idr["createDate"]));
                    xdRetail.distance = SQLiteHelper.GetString(SQLiteHelper.GetString(idr["distance"]));
                    xdRetail.id = SQLiteHelper.GetString(idr["id"]);
                    xdRetail.isThirdShipping = BaseUtil.VarToInt(idr["isThirdShipping"]);
                    xdRetail.originalPrice = BaseUtil.VarToFloat(idr["originalPrice"]);
                    xdRetail.packingFee = BaseUtil.VarToFloat(idr["packingFee"]);
                    xdRetail.packingNum = BaseUtil.VarToInt(idr["packingNum"]);
                    // int.Parse has no fallback. A NULL payType turns into empty text through
                    // DBNull's ToString, and that, like any non-numeric text, throws
                    // FormatException and aborts the whole list.
                    xdRetail.payType = int.Parse(idr["payType"].ToString());
                    xdRetail.platformServiceFee = BaseUtil.VarToFloat(idr["platformServiceFee"]);
                    xdRetail.recipientAddress = SQLiteHelper.GetString(idr["recipientAddress"]);
                    xdRetail.recipientName = SQLiteHelper.GetString(idr["recipientName"]);
                    // A NULL recipientPhone becomes empty text here, because DBNull's ToString
                    // returns an empty string.
                    xdRetail.recipientPhone = idr["recipientPhone"].ToString();
                    xdRetail.serialNumber = BaseUtil.VarToInt(idr["serialNumber"]);
                    xdRetail.shippingFee = BaseUtil.VarToFloat(idr["shippingFee"]);
                    xdRetail.shopReceiptAmount = BaseUtil.VarToFloat(idr["shopReceiptAmount"]);
                    // The SELECT already turns a NULL specifiedDeliveryTime into '' through
                    // ifnull.
                    xdRetail.specifiedDeliveryTime = SQLiteHelper.GetString(idr["specifiedDeliveryTime"]);
                    xdRetail.status = SQLiteHelper.GetString(idr["status"]);
                    xdRetail.taxerId = SQLiteHelper.GetString(idr["taxerId"]);
                    xdRetail.thirdDaySeq = SQLiteHelper.GetString(idr["thirdDaySeq"]);
                    xdRetail.thirdOrderId = SQLiteHelper.GetString(idr["thirdOrderId"]);
                    xdRetail.total = BaseUtil.VarToFloat(idr["Total"]);
                    xdRetail.wmCode = SQLiteHelper.GetString(idr["wmCode"]);
                    xdRetail.Sheet_status = SQLiteHelper.GetString(idr["Sheet_status"]);
                    xdRetail.wmName = SQLiteHelper.GetString(idr["wmName"]);
                    xdRetail.type = SQLiteHelper.GetString(idr["type"]);
                    xdRetail.platformBearTotal = BaseUtil.VarToFloat(idr["platformBearTotal"]);
                    xdRetail.platformMarkupTotal = BaseUtil.VarToFloat(idr["platformMarkupTotal"]);
                    xdRetails.Add(xdRetail);
                }
            }
            // Returns an empty list, never null, when no rows match the filters.
            return xdRetails;
        }

        /// <summary>
        /// 根据订单号获取订单信息
        /// </summary>
        /// <returns></returns>
        public List<EVTATIXRetailEntry> GetEvtatixRetailEntryList(string id)
        {
            // Id in EvtatixRetailEntry holds the header id, so one call returns every line of that
            // order. There is no ORDER BY, so lines come back in whatever order SQLite returns
            // them. An unknown id gives an empty list.
            List<EVTATIXRetailEntry> evtatixEntry = new List<EVTATIXRetailEntry>();
            string sql = @"   SELECT Id,
                                       appFoodCode,
                                       boxNum,
                                       boxPrice,
                                       cartId,
                                       foodName,
                                       foodProperty,
                                       price,
                                       quantity,
                                       spec,
                                       unit
                                  FROM EvtatixRetailEntry where Id =@Id";
            List<SQLiteParameter> pms = new List<SQLiteParameter>();
            pms.Add(new SQLiteParameter("@Id", id));
            using (IDataReader idr = SQLiteHelper.ExecuteReader_Sale(sql, pms.ToArray()))
            {
                while (idr.Read())
                {
                    EVTATIXRetailEntry entry = new EVTATIXRetailEntry();
                    // Every entry of one order carries the same Id, the order's id; it does not
                    // identify a single line.
                    entry.Id = SQLiteHelper.GetString(idr["Id"]);
                    entry.appFoodCode = SQLiteHelper.GetString(idr["appFoodCode"]);
                    // boxNum was stored as an integer but is read here as a float.
                    entry.boxNum = BaseUtil.VarToFloat(idr["boxNum"]);
                    entry.boxPrice = BaseUtil.VarToFloat(idr["boxPrice"]);
                    // cartId is read back through VarToInt, whatever type it had on insert.
                    entry.cartId = BaseUtil.VarToInt(idr["cartId"]);
                    entry.foodName = SQLiteHelper.GetString(idr["foodName"]);
                    entry.foodProperty = SQLiteHelper.GetString(idr["foodProperty"]);
                    entry.price = BaseUtil.VarToFloat(idr["price"]);
                    // Reads the column named quantity, which the insert writes as Quantity.
                    entry.quantity = BaseUtil.VarToInt(idr["quantity"]);
                    entry.spec = SQLiteHelper.GetString(idr["spec"]);
                    entry.unit = SQLiteHelper.GetString(idr["unit"]);
                    evtatixEntry.Add(entry);
                }
            }
            // The list is never null, even when no lines exist for the id.
            return evtatixEntry;
        }


        /// <summary>
        /// Finds the delivery order linked to a till sale. retail.UniquenessStr holds the EvtatixRetail
        /// id. If nothing matches, a new empty EVTATIXRetail is returned, never null. If several match,
        /// only the first row read is used.
        /// </summary>
        public EVTATIXRetail GetEVTATIXRetail(string retailId)
        {
            EVTATIXRetail xdRetail = new EVTATIXRetail();
            // The subquery takes UniquenessStr from the retail row with this id. When that row is
            // missing or its UniquenessStr is NULL, IN matches nothing and the empty object is
            // returned.
            string sql = @"SELECT actPlatformFee,
                                       actShopFee,
                                       caution,
                                       createDate,
                                       distance,
                                       id,
                                       isThirdShipping,
                                       originalPrice,
                                       packingFee,
                                       packingNum,
                                       payType,
                                       platformServiceFee,
                                       recipientAddress,
                                       recipientName,
                                       recipientPhone,
                                       serialNumber,
                                       shippingFee,
                                       shopReceiptAmount,
                                       ifnull(specifiedDeliveryTime,'') specifiedDeliveryTime,
                                       status,
                                       taxerId,
                                       thirdDaySeq,
                                       thirdOrderId,
                                       Total,
                                       wmCode,
                                       Sheet_status,
                                       wmName,
                                       type,
                                       platformBearTotal,
                                       platformMarkupTotal
                                from EvtatixRetail where id in (select UniquenessStr from retail where id=@retailId) ";
            List<SQLiteParameter> pms = new List<SQLiteParameter>();
            pms.Add(new SQLiteParameter("@retailId", retailId));
            using (IDataReader idr = SQLiteHelper.ExecuteReader_Sale(sql, pms.ToArray()))
            {
                // An if rather than a while, so only the first matching row is copied, even when
                // several match.
                if (idr.Read())
                {
                    xdRetail.actPlatformFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(idr["actPlatformFee"]));
                    xdRetail.actShopFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(idr["actShopFee"]));
                    xdRetail.caution = SQLiteHelper.GetString(idr["caution"]);
                    xdRetail.createDate = SQLiteHelper.GetString(SQLiteHelper.GetString(idr["createDate"]));
                    xdRetail.distance = SQLiteHelper.GetString(SQLiteHelper.GetString(idr["distance"]));
                    xdRetail.id = SQLiteHelper.GetString(idr["id"]);
                    xdRetail.isThirdShipping = BaseUtil.VarToInt(idr["isThirdShipping"]);
                    xdRetail.originalPrice = BaseUtil.VarToFloat(idr["originalPrice"]);
                    xdRetail.packingFee = BaseUtil.VarToFloat(idr["packingFee"]);
                    xdRetail.packingNum = BaseUtil.VarToInt(idr["packingNum"]);
                    // As in the list query, a NULL or non-numeric payType throws FormatException
                    // here.
                    xdRetail.payType = int.Parse(idr["payType"].ToString());
                    xdRetail.platformServiceFee = BaseUtil.VarToFloat(idr["platformServiceFee"]);
                    xdRetail.recipientAddress = SQLiteHelper.GetString(idr["recipientAddress"]);
                    xdRetail.recipientName = SQLiteHelper.GetString(idr["recipientName"]);
                    xdRetail.recipientPhone = idr["recipientPhone"].ToString();
                    xdRetail.serialNumber = BaseUtil.VarToInt(idr["serialNumber"]);
                    xdRetail.shippingFee = BaseUtil.VarToFloat(idr["shippingFee"]);
                    xdRetail.shopReceiptAmount = BaseUtil.VarToFloat(idr["shopReceiptAmount"]);
                    xdRetail.specifiedDeliveryTime = SQLiteHelper.GetString(idr["specifiedDeliveryTime"]);
                    xdRetail.status = SQLiteHelper.GetString(idr["status"]);
                    xdRetail.taxerId = SQLiteHelper.GetString(idr["taxerId"]);
                    xdRetail.thirdDaySeq = SQLiteHelper.GetString(idr["thirdDaySeq"]);
                    xdRetail.thirdOrderId = SQLiteHelper.GetString(idr["thirdOrderId"]);
                    xdRetail.total = BaseUtil.VarToFloat(idr["Total"]);
                    xdRetail.wmCode = SQLiteHelper.GetString(idr["wmCode"]);
                    xdRetail.Sheet_status = SQLiteHelper.GetString(idr["Sheet_status"]);
                    xdRetail.wmName = SQLiteHelper.GetString(idr["wmName"]);
                    xdRetail.type = SQLiteHelper.GetString(idr["type"]);
                    xdRetail.platformBearTotal = BaseUtil.VarToFloat(idr["platformBearTotal"]);
                    xdRetail.platformMarkupTotal = BaseUtil.VarToFloat(idr["platformMarkupTotal"]);
                }
            }
            // Callers can tell no match from a match only by checking the fields, for example an
            // empty id.
            return xdRetail;
        }

        /// <summary>
        /// Keeps one mapping per platform item. Any existing row for EvtatixItemId is deleted before
        /// the new row is inserted. The two statements run as separate calls without a transaction,
        /// so a failed insert leaves the item unmapped. Returns true when the insert changed a row.
        /// </summary>
        public bool InsertEvtatixItemMap(EvtatixItemMap entity)
        {
            bool Result = false;
            try
            {
                // The delete and the insert both go through ExecuteNonQuery_Base, while the order
                // tables above use the _Sale helpers. Deleting first means a repeat call for the
                // same EvtatixItemId replaces the old row rather than adding a second one.
                SQLiteHelper.ExecuteNonQuery_Base("delete from EvtatixItemMap where EvtatixItemId=@EvtatixItemId", new SQLiteParameter[] { new SQLiteParameter("@EvtatixItemId", entity.EvtatixItemId) });
                string sql = "";
                // The format string has no placeholders, so string.Format returns the SQL
                // unchanged.
                sql += string.Format(@"insert into EvtatixItemMap(EvtatixItemId,EvtatixItemName,ItemId) 
                                                        values(@EvtatixItemId,@EvtatixItemName,@ItemId);");
                List<SQLiteParameter> pms = new List<SQLiteParameter>();
                pms.Add(new SQLiteParameter("@EvtatixItemId", entity.EvtatixItemId));
                pms.Add(new SQLiteParameter("@EvtatixItemName", entity.EvtatixItemName));
                pms.Add(new SQLiteParameter("@ItemId", entity.ItemId));
                // Result is true when the insert reports more than zero affected rows.
                Result = SQLiteHelper.ExecuteNonQuery_Base(sql, pms.ToArray()) > 0;
                return Result;
            }
            catch (Exception ex)
            {
                // Rethrows to the caller. The delete that already ran is not undone.
                throw ex;
            }
        }

        /// <summary>
        /// An empty or null evtatixItemId adds " and 1=2", so the result is an empty list rather than
        /// every mapping.
        /// </summary>
        public List<EvtatixItemMap> GetEvtatixItemMap(string evtatixItemId)
        {
            // The item table is joined with left join, so a mapping whose ItemId matches no item
            // row is still returned, with ItemName read from NULL.
            List<EvtatixItemMap> result = new List<EvtatixItemMap>();
            List<SQLiteParameter> pms = new List<SQLiteParameter>();
            if (!string.IsNullOrEmpty(evtatixItemId))
                pms.Add(new SQLiteParameter("@EvtatixItemId", evtatixItemId));
            // ItemId is taken from EvtatixItemMap and aliased, so the reader field name stays
            // ItemId even though the item table is joined.
            string sql = @"   SELECT EvtatixItemId,EvtatixItemName,EvtatixItemMap.ItemId ItemId,item.Name ItemName
                                  FROM EvtatixItemMap left join item on (EvtatixItemMap.ItemId=item.Id) where 1=1 "
                      + (string.IsNullOrEmpty(evtatixItemId) ? " and 1=2 " : " and EvtatixItemId =@EvtatixItemId");
            // Parameters are passed even when the list is empty; the " and 1=2" branch uses no
            // placeholder.
            using (IDataReader idr = SQLiteHelper.ExecuteReader_Base(sql, pms.ToArray()))
            {
                while (idr.Read())
                {
                    EvtatixItemMap evtatixItemMap = new EvtatixItemMap();
                    // Each row maps one EvtatixItemId to a local ItemId. InsertEvtatixItemMap
                    // keeps at most one such row per id, so normally zero or one entry is
                    // returned.
                    evtatixItemMap.EvtatixItemId = SQLiteHelper.GetString(idr["EvtatixItemId"]);
                    evtatixItemMap.EvtatixItemName = SQLiteHelper.GetString(idr["EvtatixItemName"]);
                    evtatixItemMap.ItemId = SQLiteHelper.GetString(idr["ItemId"]);
                    evtatixItemMap.ItemName = SQLiteHelper.GetString(idr["ItemName"]);

                    result.Add(evtatixItemMap);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取支付类型
        /// </summary>
        /// <returns></returns>
        public Dictionary<string,string> loadEvtatixPayMent()
        { 
            // Reads the xddretail table, one row per distinct wmCode. Max picks the greatest
            // wmName text in each group, and Replace then removes the substring '支付' from it. For
            // example, two rows with code "A" yield a single entry whose name is the larger of the
            // two names with that substring removed.
            string strSql = @" select wmCode,Replace(Max(wmName),'支付','') wmName from xddretail group by wmCode ";
            DataTable dt = SQLiteHelper.ExecuteDataTable_Sale(strSql);

            Dictionary<string, string> dic = new Dictionary<string, string>();
            // A null or empty table yields an empty dictionary, never null.
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow paymentRow = dt.Rows[i];
                    // Rows whose wmCode converts to empty text are skipped. GROUP BY makes each
                    // code distinct, so dic.Add does not see the same key twice from the SQL
                    // alone.
                    if (!string.IsNullOrEmpty(BaseUtil.VarToStr(paymentRow["wmCode"])))
                        dic.Add(BaseUtil.VarToStr(paymentRow["wmCode"]), BaseUtil.VarToStr(paymentRow["wmName"]));
                }
            }
            return dic;        
        }

        /// <summary>
        /// 根据ID获取小订单
        /// </summary>
        /// <returns></returns>
        public EVTATIXRetail GetEVTATIXRetailById(string id)
        {
            // Looks up an order directly by its id. If there is no match, it returns a new empty
            // EVTATIXRetail instead of null, the same as GetEVTATIXRetail.
            EVTATIXRetail xdRetail = new EVTATIXRetail();
            // Same columns and the same mapping as GetEvtatixRetailList, but filtered by id alone,
            // with no Sheet_status or date conditions.
            string sql = @"SELECT actPlatformFee,
                                       actShopFee,
                                       caution,
                                       createDate,
                                       distance,
                                       id,
                                       isThirdShipping,
                                       originalPrice,
                                       packingFee,
                                       packingNum,
                                       payType,
                                       platformServiceFee,
                                       recipientAddress,
                                       recipientName,
                                       recipientPhone,
                                       serialNumber,
                                       shippingFee,
                                       shopReceiptAmount,
                                       ifnull(specifiedDeliveryTime,'') specifiedDeliveryTime,
                                       status,
                                       taxerId,
                                       thirdDaySeq,
                                       thirdOrderId,
                                       Total,
                                       wmCode,
                                       Sheet_status,
                                       wmName,
                                       type,
                                       platformBearTotal,
                                       platformMarkupTotal
                                from EvtatixRetail where id = @id  ";
            List<SQLiteParameter> pms = new List<SQLiteParameter>();
            // A null id binds as NULL, and "id = NULL" matches no row in SQL, so the empty object
            // is returned.
            pms.Add(new SQLiteParameter("@id", id));
            using (IDataReader idr = SQLiteHelper.ExecuteReader_Sale(sql, pms.ToArray()))
            {
                // Nothing in this class keeps id unique in EvtatixRetail. If several rows share
                // it, only the first one read is copied.
                if (idr.Read())
                {
                    xdRetail.actPlatformFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(idr["actPlatformFee"]));
                    xdRetail.actShopFee = BaseUtil.VarToFloat(SQLiteHelper.GetString(idr["actShopFee"]));
                    xdRetail.caution = SQLiteHelper.GetString(idr["caution"]);
                    xdRetail.createDate = SQLiteHelper.GetString(SQLiteHelper.GetString(idr["createDate"]));
                    xdRetail.distance = SQLiteHelper.GetString(SQLiteHelper.GetString(idr["distance"]));
                    xdRetail.id = SQLiteHelper.GetString(idr["id"]);
                    xdRetail.isThirdShipping = BaseUtil.VarToInt(idr["isThirdShipping"]);
                    xdRetail.originalPrice = BaseUtil.VarToFloat(idr["originalPrice"]);
                    xdRetail.packingFee = BaseUtil.VarToFloat(idr["packingFee"]);
                    xdRetail.packingNum = BaseUtil.VarToInt(idr["packingNum"]);
                    // A NULL or non-numeric payType throws FormatException before the object is
                    // returned.
                    xdRetail.payType = int.Parse(idr["payType"].ToString());
                    xdRetail.platformServiceFee = BaseUtil.VarToFloat(idr["platformServiceFee"]);
                    xdRetail.recipientAddress = SQLiteHelper.GetString(idr["recipientAddress"]);
                    xdRetail.recipientName = SQLiteHelper.GetString(idr["recipientName"]);
                    xdRetail.recipientPhone = idr["recipientPhone"].ToString();
                    xdRetail.serialNumber = BaseUtil.VarToInt(idr["serialNumber"]);
                    xdRetail.shippingFee = BaseUtil.VarToFloat(idr["shippingFee"]);
                    xdRetail.shopReceiptAmount = BaseUtil.VarToFloat(idr["shopReceiptAmount"]);
                    xdRetail.specifiedDeliveryTime = SQLiteHelper.GetString(idr["specifiedDeliveryTime"]);
                    xdRetail.status = SQLiteHelper.GetString(idr["status"]);
                    xdRetail.taxerId = SQLiteHelper.GetString(idr["taxerId"]);
                    xdRetail.thirdDaySeq = SQLiteHelper.GetString(idr["thirdDaySeq"]);
                    xdRetail.thirdOrderId = SQLiteHelper.GetString(idr["thirdOrderId"]);
                    xdRetail.total = BaseUtil.VarToFloat(idr["Total"]);
                    xdRetail.wmCode = SQLiteHelper.GetString(idr["wmCode"]);
                    xdRetail.Sheet_status = SQLiteHelper.GetString(idr["Sheet_status"]);
                    xdRetail.wmName = SQLiteHelper.GetString(idr["wmName"]);
                    xdRetail.type = SQLiteHelper.GetString(idr["type"]);
                    xdRetail.platformBearTotal = BaseUtil.VarToFloat(idr["platformBearTotal"]);
                    xdRetail.platformMarkupTotal = BaseUtil.VarToFloat(idr["platformMarkupTotal"]);
                }
            }
            // The returned object is never null. Its fields stay at their defaults when the id is
            // not found.
            return xdRetail;
        }
    }
}
