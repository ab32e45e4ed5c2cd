/*
 * Reads promotions that apply right now from the local SQLite tables Promotion, PromotionEntry and
 * PromotionRulesEntry, one query per promotion function code, and returns the raw rows as
 * DataTables. Every public method except GetStepRulesById follows the same path. It first checks
 * the shared promotionWayDt table for its function code and leaves early if the code is absent. It
 * then builds member and clock parameters, inserts the condition text returned by PublicFliter
 * into the SQL, and runs the query through ExecuteDataTable_Base. The queries differ in the code
 * they select, in the entry column they return (item and barcode, brand, or item class) and in how
 * entries and rule tiers are joined. Rows from ItemByStep carry the promotion Id, which
 * GetStepRulesById takes as SheetId to load that promotion's tiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using JalnoVo;
using Quanerel.Core;
using VelleVel;

namespace MiraRen
{
    public partial class PromotionDao : SQLiteHelper
    {
        /// <summary>
        /// 最低价免费
        /// </summary>
        /// <returns></returns>
        public DataTable MinPriceFree(string BranchId, Vip mainVip)
        {
            // Stays null when the function code is not configured, so callers get null, not an
            // empty table, in that case.
            DataTable dt = null;
            // promotionWayDt is a field shared by every method here and must be loaded before any
            // of them runs. The matching row is only a gate and is not used after this check; the
            // comparison is on the ToString of the PromotionFun cell, so the code must match "55"
            // exactly.
            DataRow promotionWayDr = promotionWayDt.AsEnumerable().FirstOrDefault(x => x["PromotionFun"].ToString() == "55");
            if (promotionWayDr == null)
            {
                return dt;
            }
            // Reading the clock once gives every date and time parameter below the same instant.
            // Near midnight, separate reads could otherwise pair one day's date with the next
            // day's time.
            DateTime nowDate = DateTime.Now;
            string vipClsId = string.Empty;
            string birthday_Day = string.Empty;
            string birthday_Month = string.Empty;
            var VipId = "";
            // Member context is filled only when both the member and its class are present.
            // Otherwise VipId, vipClsId and both birthday strings stay empty, and the query runs
            // as for a non-member.
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                VipId = mainVip.Id; 
                vipClsId = mainVip.VipClsMode.Id;
                // An empty Birthday, or one equal to 0001-01-01 or 1900-01-01, leaves the birthday
                // strings empty. Convert.ToDateTime throws a FormatException for text it cannot
                // parse, and that exception leaves the method.
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    // Only month and day are kept, so any birth year matches: a Birthday of
                    // 1990-03-07 gives "03-07" here and "03" for the month.
                    birthday_Day = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd"); ;
                    birthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // string.Format puts "7" and the text returned by PublicFliter straight into the SQL,
            // so that text must be a valid condition. Both LEFT JOINs fan out to one row per
            // entry-and-rule pair: a promotion with 2 entries and 3 rules yields 6 rows. A
            // promotion with no entries or no rules still yields one row, with NULLs in those
            // columns. The rule's ItemCount is returned under the name ShresholdAmt, and Discount
            // is always 0.
            string strSql = string.Format(@"SELECT a.Id,
                                                   C.ItemCount as ShresholdAmt,
                                                   0 as Discount,
                                                   a.FoldedFlag,
                                                   b.ItemId,
                                                   b.Barcode,
                                                   A.VipDiscountFlag,
                                                   A.VipBirthdayFlag
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId 
                                         left join PromotionRulesEntry C ON A.Id=C.SheetId 
	                                         WHERE A.PromotionModel='{0}' AND PromotionFun='55'	
                                                   AND {1}	              
	                                     ", "7", PublicFliter(vipClsId));

            // Appended after the WHERE text, so it has to stay last. A.ShresholdAmt here is the
            // Promotion column, not the ItemCount alias of the same name in the select list. Ties
            // fall back to the newest OperDate, then the higher Id, then the larger rule
            // ItemCount.
            strSql += @"  ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC,C.ItemCount DESC ";
            List<SQLiteParameter> sqlParas = new List<SQLiteParameter>();
            // BranchId is wrapped as a LIKE pattern for a comma-delimited list: "0102" becomes
            // "%,0102,%". That pattern matches ",01,0102,05," but not a list holding only "01",
            // because the commas bound the match.
            sqlParas.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            // Empty when there is no member, so the filter sees "" and not NULL.
            sqlParas.Add(new SQLiteParameter("@VipClsId", vipClsId));
            sqlParas.Add(new SQLiteParameter("@VipId",VipId));
            // Begin and end receive the same fixed-width "yyyy-MM-dd" string, so plain text
            // comparison orders them the same way as dates.
            sqlParas.Add(new SQLiteParameter("@BeginDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@EndDate", nowDate.ToString("yyyy-MM-dd")));
            // The "d" enum format gives the numeric value of DayOfWeek: Sunday is "0", Monday "1",
            // through Saturday "6".
            sqlParas.Add(new SQLiteParameter("@WeekDay", nowDate.DayOfWeek.ToString("d")));
            // "HHmm" is 24-hour and zero-padded, so 09:05 becomes "0905" and sorts correctly as
            // text against "1800".
            sqlParas.Add(new SQLiteParameter("@BeginTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@EndTime", nowDate.ToString("HHmm")));
            // Day of month is not padded: the 5th is "5", not "05".
            sqlParas.Add(new SQLiteParameter("@Day", nowDate.Day.ToString()));
            sqlParas.Add(new SQLiteParameter("@Birthday_Day", birthday_Day));
            sqlParas.Add(new SQLiteParameter("@Birthday_Month", birthday_Month));
            // The table is returned as produced; no rows are merged or deduplicated here, so the
            // fan-out from the joins reaches the caller.
            dt = ExecuteDataTable_Base(strSql, sqlParas.ToArray());
            return dt;
        }

        /// <summary>
        /// 品牌 最低价免费
        /// </summary>
        /// <returns></returns>
        public DataTable BrandByMinPriceFree(string BranchId, Vip mainVip)
        {
            DataTable dt = null;
            // Same gate and parameters as MinPriceFree, but for code "63".
            DataRow promotionWayDr = promotionWayDt.AsEnumerable().FirstOrDefault(x => x["PromotionFun"].ToString() == "63");
            if (promotionWayDr == null)
            {
                return dt;
            }
            DateTime nowDate = DateTime.Now;
            string vipClsId = string.Empty;
            string birthday_Day = string.Empty;
            string birthday_Month = string.Empty;
            var VipId = "";
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                VipId = mainVip.Id; 
                vipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    birthday_Day = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd"); ;
                    birthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // Same join shape and ShresholdAmt alias as MinPriceFree. Each row returns the entry's
            // BrandId in place of ItemId and Barcode.
            string strSql = string.Format(@"SELECT a.Id,
                                                   C.ItemCount as ShresholdAmt,
                                                   0 as Discount,
                                                   a.FoldedFlag,
                                                   b.BrandId,
                                                   A.VipDiscountFlag,
                                                   A.VipBirthdayFlag
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId 
                                         left join PromotionRulesEntry C ON A.Id=C.SheetId 
	                                         WHERE A.PromotionModel='{0}' AND PromotionFun='63'	
                                                   AND {1}	              
	                                     ", "7", PublicFliter(vipClsId));

            // Same ordering as MinPriceFree, with A.ShresholdAmt again naming the Promotion
            // column.
            strSql += @"  ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC,C.ItemCount DESC ";
            List<SQLiteParameter> sqlParas = new List<SQLiteParameter>();
            // Same comma-delimited pattern for the branch as in MinPriceFree.
            sqlParas.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            sqlParas.Add(new SQLiteParameter("@VipClsId", vipClsId));
            sqlParas.Add(new SQLiteParameter("@VipId",VipId));
            sqlParas.Add(new SQLiteParameter("@BeginDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@EndDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@WeekDay", nowDate.DayOfWeek.ToString("d")));
            sqlParas.Add(new SQLiteParameter("@BeginTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@EndTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@Day", nowDate.Day.ToString()));
            sqlParas.Add(new SQLiteParameter("@Birthday_Day", birthday_Day));
            sqlParas.Add(new SQLiteParameter("@Birthday_Month", birthday_Month));
            dt = ExecuteDataTable_Base(strSql, sqlParas.ToArray());
            return dt;
        }


        /// <summary>
        /// 品类 最低价免费
        /// </summary>
        /// <returns></returns>
        public DataTable ClsByMinPriceFree(string BranchId, Vip mainVip)
        {
            DataTable dt = null;
            // Gate on code "64"; null is returned when the code is missing.
            DataRow promotionWayDr = promotionWayDt.AsEnumerable().FirstOrDefault(x => x["PromotionFun"].ToString() == "64");
            if (promotionWayDr == null)
            {
                return dt;
            }
            DateTime nowDate = DateTime.Now;
            string vipClsId = string.Empty;
            string birthday_Day = string.Empty;
            string birthday_Month = string.Empty;
            var VipId = "";
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                VipId = mainVip.Id; 
                vipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    birthday_Day = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd"); ;
                    birthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // Returns the entry's ItemClsId; otherwise the query matches MinPriceFree, including
            // one row per entry-and-rule pair.
            string strSql = string.Format(@"SELECT a.Id,
                                                   C.ItemCount as ShresholdAmt,
                                                   0 as Discount,
                                                   a.FoldedFlag,
                                                   b.ItemClsId,
                                                   A.VipDiscountFlag,
                                                   A.VipBirthdayFlag
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId 
                                         left join PromotionRulesEntry C ON A.Id=C.SheetId 
	                                         WHERE A.PromotionModel='{0}' AND PromotionFun='64'	
                                                   AND {1}	              
	                                     ", "7", PublicFliter(vipClsId));

            // Same ordering as the other two functions that take the lowest price first.
            strSql += @"  ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC,C.ItemCount DESC ";
            List<SQLiteParameter> sqlParas = new List<SQLiteParameter>();
            sqlParas.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            sqlParas.Add(new SQLiteParameter("@VipClsId", vipClsId));
            sqlParas.Add(new SQLiteParameter("@VipId",VipId));
            sqlParas.Add(new SQLiteParameter("@BeginDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@EndDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@WeekDay", nowDate.DayOfWeek.ToString("d")));
            sqlParas.Add(new SQLiteParameter("@BeginTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@EndTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@Day", nowDate.Day.ToString()));
            sqlParas.Add(new SQLiteParameter("@Birthday_Day", birthday_Day));
            sqlParas.Add(new SQLiteParameter("@Birthday_Month", birthday_Month));
            dt = ExecuteDataTable_Base(strSql, sqlParas.ToArray());
            return dt;
        }


        /// <summary>
        /// 商品 促销分组
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <returns></returns>
        public DataTable ItemByGroup(string BranchId, Vip mainVip)
        {
            DataTable dt = null;
            // Gate on code "53" for per-item group rules.
            DataRow promotionWayDr = promotionWayDt.AsEnumerable().FirstOrDefault(x => x["PromotionFun"].ToString() == "53");
            if (promotionWayDr == null)
            {
                return dt;
            }
            DateTime nowDate = DateTime.Now;
            string vipClsId = string.Empty;
            string birthday_Day = string.Empty;
            string birthday_Month = string.Empty;
            var VipId = "";
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                VipId = mainVip.Id; 
                vipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    birthday_Day = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd"); ;
                    birthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // A.Id and C.Sequence are joined as text, so each rule tier gets its own Id, while
            // VoucherId keeps the plain promotion Id for grouping. For example, Id "P001" with
            // Sequence 2 gives "P0012". Rows still fan out per entry and per rule, and the rule's
            // ItemCount and Amt come through unchanged.
            string strSql = string.Format(@"SELECT  A.Id||C.Sequence AS Id,
                                                    A.Id as VoucherId,
                                                    A.VipDiscountFlag,
                                                    B.ItemId,
                                                    B.Barcode,
                                                    C.ItemCount,
                                                    C.Amt
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId 
                                         left join PromotionRulesEntry C ON A.Id=C.SheetId 
	                                         WHERE A.PromotionModel='{0}' AND PromotionFun='53'	
                                                   AND {1}	     
	                                     "
                                          , "7", PublicFliter(vipClsId));

            // Unlike the functions that take the lowest price first, this sorts by the tier's
            // ItemCount first, largest first, so the biggest quantity tier comes before the newer
            // promotions.
            strSql += @"  ORDER BY C.ItemCount DESC,A.OperDate DESC ,A.Id DESC ";
            List<SQLiteParameter> sqlParas = new List<SQLiteParameter>();
            sqlParas.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            sqlParas.Add(new SQLiteParameter("@VipClsId", vipClsId));
            sqlParas.Add(new SQLiteParameter("@VipId",VipId));
            sqlParas.Add(new SQLiteParameter("@BeginDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@EndDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@WeekDay", nowDate.DayOfWeek.ToString("d")));
            sqlParas.Add(new SQLiteParameter("@BeginTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@EndTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@Day", nowDate.Day.ToString()));
            sqlParas.Add(new SQLiteParameter("@Birthday_Day", birthday_Day));
            sqlParas.Add(new SQLiteParameter("@Birthday_Month", birthday_Month));
            // Every parameter is bound even though the query text is the same for members and
            // non-members; only the values differ.
            dt = ExecuteDataTable_Base(strSql, sqlParas.ToArray());
            return dt;
        }

        /// <summary>
        ///  品类 促销 分组
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <returns></returns>
        public DataTable ClsByGroup(string BranchId, Vip mainVip)
        {
            DataTable dt = null;
            // Gate on code "52".
            DataRow promotionWayDr = promotionWayDt.AsEnumerable().FirstOrDefault(x => x["PromotionFun"].ToString() == "52");
            if (promotionWayDr == null)
            {
                return dt;
            }
            DateTime nowDate = DateTime.Now;
            string vipClsId = string.Empty;
            string birthday_Day = string.Empty;
            string birthday_Month = string.Empty;
            var VipId = "";
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                VipId = mainVip.Id; 
                vipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    birthday_Day = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd"); ;
                    birthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // PromotionEntry is not joined here. Its ItemClsId values are folded into one
            // comma-separated string per promotion, with trailing spaces trimmed: entries "01 "
            // and "02" give "01,02". The result is one row per rule tier, not per entry, and a
            // promotion with no entries gets NULL for ItemClsId.
            string strSql = string.Format(@"SELECT  a.Id||C.Sequence AS Id,
                                                    a.Id as VoucherId, 
                                                    a.VipDiscountFlag,
                                                    (SELECT  group_concat(RTRIM(ItemClsId),',') FROM PromotionEntry  where SheetId=A.Id) as ItemClsId,
                                                    C.ItemCount,
                                                    C.Amt
                                              FROM Promotion A
                                         left join PromotionRulesEntry C ON A.Id=C.SheetId 
	                                         WHERE A.PromotionModel='{0}' AND PromotionFun='52'	
                                                   AND {1}	     
	                                     "
                                          , "7", PublicFliter(vipClsId));

            // Same tier-first ordering as ItemByGroup.
            strSql += @"  ORDER BY C.ItemCount DESC,A.OperDate DESC ,A.Id DESC ";
            List<SQLiteParameter> sqlParas = new List<SQLiteParameter>();
            sqlParas.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            sqlParas.Add(new SQLiteParameter("@VipClsId", vipClsId));
            sqlParas.Add(new SQLiteParameter("@VipId",VipId));
            sqlParas.Add(new SQLiteParameter("@BeginDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@EndDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@WeekDay", nowDate.DayOfWeek.ToString("d")));
            sqlParas.Add(new SQLiteParameter("@BeginTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@EndTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@Day", nowDate.Day.ToString()));
            sqlParas.Add(new SQLiteParameter("@Birthday_Day", birthday_Day));
            sqlParas.Add(new SQLiteParameter("@Birthday_Month", birthday_Month));
            dt = ExecuteDataTable_Base(strSql, sqlParas.ToArray());
            return dt;
        }

        /// <summary>
        ///品牌 促销分组
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <returns></returns>
        public DataTable BrandByGroup(string BranchId, Vip mainVip)
        {
            DataTable dt = null;
            // Gate on code "51".
            DataRow promotionWayDr = promotionWayDt.AsEnumerable().FirstOrDefault(x => x["PromotionFun"].ToString() == "51");
            if (promotionWayDr == null)
            {
                return dt;
            }
            DateTime nowDate = DateTime.Now;
            string vipClsId = string.Empty;
            string birthday_Day = string.Empty;
            string birthday_Month = string.Empty;
            var VipId = "";
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                VipId = mainVip.Id; 
                vipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    birthday_Day = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd"); ;
                    birthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // Unlike ClsByGroup, brands are joined row by row, so a promotion with 3 brands and 2
            // tiers yields 6 rows that share each composite Id. The composite Id is built the same
            // way as in ItemByGroup.
            string strSql = string.Format(@"SELECT  a.Id||C.Sequence AS Id,
                                                    a.Id as VoucherId, 
                                                    a.VipDiscountFlag,
                                                    b.BrandId,
                                                    C.ItemCount,
                                                    C.Amt
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId 
                                         left join PromotionRulesEntry C ON A.Id=C.SheetId 
	                                         WHERE A.PromotionModel='{0}' AND PromotionFun='51'	
                                                   AND {1}	     
	                                     "
                                          , "7", PublicFliter(vipClsId));

            // Tier size first, then newest promotion, as in the other group queries.
            strSql += @"  ORDER BY C.ItemCount DESC,A.OperDate DESC ,A.Id DESC ";
            List<SQLiteParameter> sqlParas = new List<SQLiteParameter>();
            sqlParas.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            sqlParas.Add(new SQLiteParameter("@VipClsId", vipClsId));
            sqlParas.Add(new SQLiteParameter("@VipId",VipId));
            sqlParas.Add(new SQLiteParameter("@BeginDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@EndDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@WeekDay", nowDate.DayOfWeek.ToString("d")));
            sqlParas.Add(new SQLiteParameter("@BeginTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@EndTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@Day", nowDate.Day.ToString()));
            sqlParas.Add(new SQLiteParameter("@Birthday_Day", birthday_Day));
            sqlParas.Add(new SQLiteParameter("@Birthday_Month", birthday_Month));
            dt = ExecuteDataTable_Base(strSql, sqlParas.ToArray());
            return dt;
        }


        /// <summary>
        /// 递增 递减
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="PromotionFun"></param>
        /// <returns></returns>
        public DataTable ItemByStep(string BranchId, Vip mainVip, string PromotionFun)
        {
            DataTable dt = null;
            // The code comes from the caller, so one method serves more than one function code. A
            // code missing from promotionWayDt returns null before any query runs.
            DataRow promotionWayDr = promotionWayDt.AsEnumerable().FirstOrDefault(x => x["PromotionFun"].ToString() == PromotionFun);
            if (promotionWayDr == null)
            {
                return dt;
            }
            DateTime nowDate = DateTime.Now;
            string vipClsId = string.Empty;
            string birthday_Day = string.Empty;
            string birthday_Month = string.Empty;
            var VipId = "";
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                VipId = mainVip.Id; 
                vipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    birthday_Day = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd"); ;
                    birthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // The INNER JOIN drops promotions that have no entries. ifnull turns missing entry
            // values into empty strings, so callers can compare them as text without a DBNull
            // check. No rule tiers are joined; they come from GetStepRulesById. The code is bound
            // as @PromotionFun and not formatted into the text.
            string strSql = string.Format(@"SELECT  A.Id,
                                                    ifnull(B.ItemId,'') as ItemId,
                                                    ifnull(B.Barcode,'') as Barcode,
                                                    ifnull(B.ItemClsId,'') ItemClsId,
                                                    ifnull(BrandId,'') as BrandId,
                                                    A.FoldedFlag,
                                                    A.DiffItemNotCumuFlag
                                              FROM Promotion A
	                                     INNER JOIN PromotionEntry B ON A.Id=B.SheetId 
	                                         WHERE A.PromotionModel='{0}' AND A.PromotionFun=@PromotionFun	
                                                   AND {1}	      
	                                     ", "7", PublicFliter(vipClsId));

            // For code "62", the SQL is replaced by a query without PromotionEntry, giving one row
            // per promotion with no item, class or brand columns. Callers must not read those
            // columns for this code.
            if (PromotionFun == "62")
            {
                strSql = string.Format(@"SELECT  A.Id,
                                                 A.FoldedFlag,
                                                 A.DiffItemNotCumuFlag
                                              FROM Promotion A
	                                         WHERE A.PromotionModel='{0}' AND A.PromotionFun=@PromotionFun	
                                                   AND {1}	      
	                                     ", "7", PublicFliter(vipClsId));
            }

            // No tier or threshold ordering applies here; newer promotions come first, then the
            // higher Id.
            strSql += @"  ORDER BY A.OperDate DESC ,A.Id DESC ";
            List<SQLiteParameter> sqlParas = new List<SQLiteParameter>();
            sqlParas.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            sqlParas.Add(new SQLiteParameter("@VipClsId", vipClsId));
            sqlParas.Add(new SQLiteParameter("@VipId",VipId));
            sqlParas.Add(new SQLiteParameter("@BeginDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@EndDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@WeekDay", nowDate.DayOfWeek.ToString("d")));
            sqlParas.Add(new SQLiteParameter("@BeginTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@EndTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@Birthday_Day", birthday_Day));
            sqlParas.Add(new SQLiteParameter("@Birthday_Month", birthday_Month));
            sqlParas.Add(new SQLiteParameter("@Day", nowDate.Day.ToString()));
            // The ?? guard keeps the parameter value non-null for the binding.
            sqlParas.Add(new SQLiteParameter("@PromotionFun", PromotionFun ?? string.Empty));

            // Rows returned here carry A.Id, which is the SheetId that GetStepRulesById takes.
            dt = ExecuteDataTable_Base(strSql, sqlParas.ToArray());
            return dt;


        }

        /// <summary>
        /// 根据促销id 获取促销规则
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public DataTable GetStepRulesById(string SheetId)
        {
            DataTable dt = null;
            // Returns every column of every tier for one promotion, smallest ItemCount first,
            // which is the opposite of the descending tier order used by the group queries. An
            // unknown SheetId gives an empty table.
            string strSql = @"SELECT  * from PromotionRulesEntry Where SheetId=@SheetId order by ItemCount";
            // A null SheetId is bound as an empty string, which matches no rows instead of
            // failing.
            dt = ExecuteDataTable_Base(strSql, new SQLiteParameter[] { new SQLiteParameter("@SheetId", SheetId ?? string.Empty) });
            return dt;
        }


        /// <summary>
        /// 批量指定商品赠送
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="vipMain"></param>
        /// <returns></returns>
        public DataTable DestineItemGift(string BranchId, Vip vipMain)
        {
            // Unlike the other methods, this starts as an empty table, so a missing code returns
            // an empty DataTable and not null.
            DataTable dt = new DataTable();
            // All rows with code "16" are collected, but only the count is used, as the gate.
            List<DataRow> giftList = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "16").ToList();
            if (giftList.Count() == 0)
            {
                return dt;
            }
            DateTime nowDate = DateTime.Now;
            string vipClsId = string.Empty;
            string birthday_Day = string.Empty;
            string birthday_Month = string.Empty;
            string vipId = string.Empty;
            // As in the other methods, a member without a VipClsMode is treated like no member.
            if (vipMain != null && vipMain.VipClsMode != null)
            {
                vipId = vipMain.Id;
                vipClsId = vipMain.VipClsMode.Id;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    birthday_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd"); ;
                    birthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Uses model "4" and code "16", with EffectFlag '1' placed in the join condition.
            // B.Flag='0' sits in WHERE, so a promotion whose entries all fail the join gets NULL
            // there and drops out, because NULL='0' is never true. Only promotions with
            // ShresholdAmt above 0 are kept. The ORDER BY is inside the formatted text, so nothing
            // is appended afterward.
            string strSql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,B.ItemId
                                                        ,B.Barcode
                                                       FROM Promotion A
                                                              LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='{3}'
                                                              WHERE A.PromotionModel='{0}' AND PromotionFun='{1}'	
	                                                        AND {2}
                                                            AND B.Flag='0'
                                                            AND A.ShresholdAmt>0
	                                                         ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  "
                                          , "4", "16", PublicFliter(vipClsId), "1");
            // Same parameter set and values as the other methods, built from the one captured
            // instant.
            List<SQLiteParameter> sqlParas = new List<SQLiteParameter>();
            sqlParas.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            // The ?? guard only changes anything when the member's class Id is itself null.
            sqlParas.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            sqlParas.Add(new SQLiteParameter("@VipId", vipId));
            sqlParas.Add(new SQLiteParameter("@BeginDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@EndDate", nowDate.ToString("yyyy-MM-dd")));
            sqlParas.Add(new SQLiteParameter("@WeekDay", nowDate.DayOfWeek.ToString("d")));
            sqlParas.Add(new SQLiteParameter("@BeginTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@EndTime", nowDate.ToString("HHmm")));
            sqlParas.Add(new SQLiteParameter("@Day", nowDate.Day.ToString()));
            sqlParas.Add(new SQLiteParameter("@Birthday_Day", birthday_Day));
            sqlParas.Add(new SQLiteParameter("@Birthday_Month", birthday_Month));
            // A gift promotion with several qualifying entries appears once per entry, highest
            // threshold first.
            dt = ExecuteDataTable_Base(strSql, sqlParas.ToArray());
            return dt;
        }

    }
}
