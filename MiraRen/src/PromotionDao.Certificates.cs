/*
 * Looks up promotions that are active right now and returns them to the caller, either as a
 * finished price or as raw rows. GetItemPS turns the newest matching per-item promotion into one
 * price. Each other method returns the candidate gift promotions for a single PromotionFun code as
 * a DataTable, which the caller then evaluates. Every query splices the SQL fragment returned by
 * PublicFliter into its {0} slot and binds named parameters built from one reading of the clock,
 * the branch id and, for the gift methods, the member's id, class and birthday. Each gift method
 * first checks the promotionWayDt table held by the class and returns an empty table without
 * querying when that table lists no promotion of its code.
 */
using Quanerel.Core;
using VelleVel;
using JalnoVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace MiraRen
{
    /// <summary>
    /// 功能：促销dao
    /// </summary>
    public partial class PromotionDao : SQLiteHelper
    {
        /// <summary>
        /// 获取促销价格
        /// </summary>
        /// <param name="BranchId">门店id</param>
        /// <param name="itemID">商品id</param>
        /// <param name="itemPrice">商品价格</param>
        /// <returns></returns>
        public double GetItemPS(string BranchId, string itemID, double itemPrice)
        {
            // Stays 0 when no row matches. A matched promotion whose price works out to 0 returns
            // the same value, so the result alone cannot tell the two cases apart.
            double PromotionPrice = 0;
            // The clock is read once, so every date, weekday, day and HHmm parameter below
            // describes the same instant, even when the call runs across midnight or a minute
            // boundary.
            DateTime dateTimeNow = DateTime.Now;//当前时间

            // Picks the approved, effective promotion of function 6 or 1 with the latest OperDate.
            // It must cover this branch, today's date and the current HHmm time, and it must have
            // an effective entry for the item. B is left-joined, but testing B.ItemId in WHERE
            // drops any promotion without a matching entry row. An empty A.BranchId matches every
            // branch. PublicFliter("GetItemPS") is pasted in as raw SQL text, so it must be a
            // valid boolean expression.
            string sql = string.Format(@"SELECT  A.Id
                                                   ,B.PromotionPrice
                                                   ,B.PromotionFlag
                                                   ,B.Discount
                                                  FROM Promotion A
	                                         LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
                                                 WHERE (PromotionFun='6' OR PromotionFun='1')  AND 
                                                      (A.BranchId ='' OR A.BranchId LIKE @BrandId )	AND 
                                                      A.BeginDate<= datetime(@BeginDate) AND 
                                                      A.EndDate>=datetime(@EndDate) AND
                                                      (A.PromotionFlag=='0' OR A.PromotionFlag=='2' ) AND 
                                                       {0}  AND 
                                                      A.BeginTime<=@BeginTime  AND
                                                      A.EndTime>=@EndTime AND 
                                                      B.ItemId=@ItemId AND
                                                      A.EffectFlag=1 AND A.ApproveFlag=1
	                                          ORDER BY OperDate DESC   LIMIT 1   ", PublicFliter("GetItemPS"));

            List<System.Data.SQLite.SQLiteParameter> parameter = new List<System.Data.SQLite.SQLiteParameter>();
            // Wraps the branch id in commas and wildcards for LIKE, so A.BranchId must hold a
            // comma-delimited list with a leading and a trailing comma. Branch 02 gives the
            // pattern %,02,%, which matches ,01,02, but not ,102,.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            // Only the date part is sent. SQLite's datetime() extends it to today at 00:00:00, and
            // BeginDate and EndDate are compared against that value.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", dateTimeNow.ToString("yyyy-MM-dd")));
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday. The SQL text above does not
            // name @WeekDay or @Day, so they only take effect through the PublicFliter fragment.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", ((int)dateTimeNow.DayOfWeek).ToString("d")));
            // HHmm is a four-digit 24-hour string, so 14:05 becomes 1405. BeginTime and EndTime
            // are compared against this string, so 0930 and 2200 would bracket it.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", dateTimeNow.ToString("HHmm")));
            // Day of the month with no leading zero, from 1 to 31.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Day", dateTimeNow.Day.ToString()));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@ItemId", itemID));

            // If the table is null or has no rows, PromotionPrice keeps its value of 0.
            DataTable dt = SQLiteHelper.ExecuteDataTable_Base(sql, parameter.ToArray());
            if (dt != null && dt.Rows.Count > 0)
            {
                // ToString turns a NULL column, which arrives as DBNull, into an empty string.
                // Because of LIMIT 1, this first row is the only one.
                string price = dt.Rows[0]["PromotionPrice"].ToString();
                string flag = dt.Rows[0]["PromotionFlag"].ToString();
                string discount = dt.Rows[0]["Discount"].ToString();
                // PromotionFlag 1 marks a discount rate. In that case the stored PromotionPrice is
                // never parsed, and the result is itemPrice times Discount. Any other flag returns
                // the stored PromotionPrice as the final price and ignores itemPrice.
                double priceH = flag == "1" ? 0 : Convert.ToDouble(price);
                if (flag == "1")
                {
                    // Discount acts as a plain multiplier, not a percentage: itemPrice 20 with
                    // Discount 0.85 gives 17. The text is parsed with the current culture.
                    priceH = itemPrice * Convert.ToDouble(discount);
                }
                PromotionPrice = priceH;
            }

            // The result is the promotion price itself, not the amount taken off.
            return PromotionPrice;
        }

        /// <summary>
        /// 积满赠送
        /// </summary>
        ///<param name="vipMain">Vip实例</param>
        public DataTable CountItemCertificate(String BranchId, Vip vipMain)
        {
            // When the pre-check below finds nothing, this empty table is returned as is, with no
            // columns.
            DataTable dt = new DataTable();
            // Counts the function-46 rows in promotionWayDt, a table held by the class. The list
            // is only used for its count, and an empty list skips the database query entirely.
            List<DataRow> promotionWayList = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "46").ToList();
            if (promotionWayList.Count() == 0)
            {
                return dt;
            }

            // One clock reading feeds every date and time parameter of this query.
            DateTime dateTimeNow = DateTime.Now;

            // These defaults are bound as empty strings when no member is given, and also when the
            // member has no usable birthday.
            String VipClsId = string.Empty;
            String Birthday_Day = string.Empty;
            String Birthday_Month = string.Empty;
            String VipId = "";
            if (vipMain != null)
            {
                VipId = vipMain.Id;
                // With no member, the ids stay empty, so only promotions whose filter accepts an
                // empty member class can match.
                VipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // A birthday counts only when it is present and is neither 0001-01-01 nor
                // 1900-01-01; both are treated as unset. A non-empty value must parse as a date,
                // because Convert.ToDateTime is called on it here before the other checks can
                // reject it.
                if (!String.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    // The year is dropped so the value can match the same day in any year. A
                    // birthday on 7 March gives 03-07 here and 03 as the month.
                    Birthday_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    Birthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Returns every model-6, function-46 promotion that passes the PublicFliter(VipClsId)
            // fragment, with one row per effective PromotionEntry (item id, barcode, threshold
            // quantity). A promotion with three entries appears three times. A promotion with none
            // appears once, with null entry columns. There is no LIMIT. Rows are sorted by
            // ShresholdAmt, then OperDate, then Id, all descending, so the highest threshold comes
            // first.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,B.ItemId
                                                        ,B.Barcode
                                                        ,B.ThresholdQty
                                                        ,LimitedTimes
                                                       FROM Promotion A
                                                           LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                           WHERE A.PromotionModel='6' AND PromotionFun='46'	
	                                                        AND {0}
	                                                         ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ", PublicFliter(VipClsId));

            // The SQL text above names none of these parameters, so the branch, member, birthday
            // and clock values only take effect through the PublicFliter fragment.
            List<System.Data.SQLite.SQLiteParameter> parameter = new List<System.Data.SQLite.SQLiteParameter>();
            // Same comma-wrapped LIKE pattern as in GetItemPS, so a branch list stored as ,01,02,
            // matches branch 02.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            // vipMain.VipClsMode.Id can itself be null. The ?? operator turns that into an empty
            // string for the parameter, while PublicFliter above receives the value unconverted.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipClsId", VipClsId ?? ""));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipId", VipId));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", ((int)dateTimeNow.DayOfWeek).ToString("d")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Day", dateTimeNow.Day.ToString()));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Day", Birthday_Day));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Month", Birthday_Month));

            // The helper's table replaces the empty one created at the start. It is returned
            // without further filtering, so choosing among the rows is left to the caller.
            dt = SQLiteHelper.ExecuteDataTable_Base(sql, parameter.ToArray());
            return dt;
        }

        /// <summary>
        /// 品牌积满赠送
        /// </summary>
        ///<param name="vipMain">Vip实例</param>
        public DataTable CountBrandCertificate(String BranchId, Vip vipMain)
        {
            // When there are no function-44 promotions, the caller gets back this column-less
            // empty table.
            DataTable dt = new DataTable();
            // Same pre-check as the other gift methods, here for PromotionFun 44. No query runs
            // when promotionWayDt has no such row.
            List<DataRow> promotionWayList = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "44").ToList();
            if (promotionWayList.Count() == 0)
            {
                return dt;
            }

            // Single clock reading for all time-based parameters below.
            DateTime dateTimeNow = DateTime.Now;

            String VipClsId = string.Empty;
            String Birthday_Day = string.Empty;
            String Birthday_Month = string.Empty;
            String VipId = "";
            if (vipMain != null)
            {
                VipId = vipMain.Id;
                // The member class id shapes the SQL text through PublicFliter as well as the
                // @VipClsId parameter. Two members of different classes can therefore run
                // different queries.
                VipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Same birthday rule as in CountItemCertificate: the two placeholder dates count
                // as unset, and any non-empty value must parse.
                if (!String.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    Birthday_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    Birthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Reads only the Promotion table, so each matching function-44 promotion appears
            // exactly once. Instead of entry rows, it carries A.PromotionWayStr. There is no
            // LIMIT; rows are ordered by highest ShresholdAmt, then newest OperDate, then highest
            // Id.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,A.PromotionWayStr
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                            WHERE A.PromotionModel='6' AND PromotionFun='44'	
	                                                        AND {0}
	                                                         ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ", PublicFliter(VipClsId));

            // The bound values match those of the other gift methods, so one PromotionFilter
            // fragment works for all of them.
            List<System.Data.SQLite.SQLiteParameter> parameter = new List<System.Data.SQLite.SQLiteParameter>();
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            // The ?? covers a member whose class object exists but has a null Id.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipClsId", VipClsId ?? ""));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipId", VipId));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", ((int)dateTimeNow.DayOfWeek).ToString("d")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Day", dateTimeNow.Day.ToString()));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Day", Birthday_Day));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Month", Birthday_Month));

            // All rows are returned. Deciding which promotion the transaction reaches is left to
            // the caller.
            dt = SQLiteHelper.ExecuteDataTable_Base(sql, parameter.ToArray());
            return dt;
        }

        /// <summary>
        /// 大类积满赠送
        /// </summary>
        ///<param name="vipMain">Vip实例</param>
        public DataTable CountClsCertificate(String BranchId, Vip vipMain)
        {
            // Returned empty when promotionWayDt has no function-45 row.
            DataTable dt = new DataTable();
            // The pre-check uses PromotionFun 45. It is the only difference in setup from the
            // brand method above.
            List<DataRow> promotionWayList = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "45").ToList();
            if (promotionWayList.Count() == 0)
            {
                return dt;
            }

            // Every parameter built from the time uses this one instant.
            DateTime dateTimeNow = DateTime.Now;

            String VipClsId = string.Empty;
            String Birthday_Day = string.Empty;
            String Birthday_Month = string.Empty;
            String VipId = "";
            if (vipMain != null)
            {
                VipId = vipMain.Id;
                // Without VipClsMode, the class id stays empty and is passed to PublicFliter that
                // way.
                VipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Birthdays equal to either placeholder date leave both birthday parameters empty.
                if (!String.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    Birthday_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    Birthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Same shape as the brand query: one row per promotion from A alone, with
            // PromotionWayStr and LimitedTimes, here for function 45. The order by threshold, then
            // date, then id, all descending, puts the largest threshold first.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,A.PromotionWayStr
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                            WHERE A.PromotionModel='6' AND PromotionFun='45'	
	                                                        AND {0}
	                                                         ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  ", PublicFliter(VipClsId));

            // With no member, @VipId and the birthday values are bound as empty strings rather
            // than left out, so the fragment can still refer to them.
            List<System.Data.SQLite.SQLiteParameter> parameter = new List<System.Data.SQLite.SQLiteParameter>();
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipClsId", VipClsId ?? ""));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipId", VipId));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", ((int)dateTimeNow.DayOfWeek).ToString("d")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Day", dateTimeNow.Day.ToString()));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Day", Birthday_Day));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Month", Birthday_Month));

            // Passes the helper's table straight through, with every matching row.
            dt = SQLiteHelper.ExecuteDataTable_Base(sql, parameter.ToArray());
            return dt;
        }

        /// <summary>
        /// 交易总金额满赠送
        /// </summary>
        ///<param name="vipMain">Vip实例</param>
        public DataTable CountAllCounttrade(String BranchId, Vip vipMain, double money, double _money, bool isOld = true)
        {
            // This empty table is what callers receive when no function-43 promotion exists.
            DataTable dt = new DataTable();
            // Pre-check for PromotionFun 43 in promotionWayDt. It skips the database when there is
            // none.
            List<DataRow> promotionWayList = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "43").ToList();
            if (promotionWayList.Count() == 0)
            {
                return dt;
            }

            // The clock is read once for every parameter below.
            DateTime dateTimeNow = DateTime.Now;

            String VipClsId = string.Empty;
            String Birthday_Day = string.Empty;
            String Birthday_Month = string.Empty;
            String VipId = "";
            if (vipMain != null)
            {
                VipId = vipMain.Id;
                // The class id feeds both PublicFliter and @VipClsId.
                VipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Only real birthdays fill Birthday_Day and Birthday_Month. Either placeholder
                // date leaves them empty.
                if (!String.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    Birthday_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    Birthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // isOld chooses whether the amount threshold is tested inside the SQL or left to the
            // caller.
            string sql = "";
            if (isOld)
            {
                // money and _money are formatted into the SQL text, not bound as parameters.
                // PromotionAmtFlag 1 compares ShresholdAmt with money, and flag 0 compares it with
                // _money. Example: money 120, _money 100, and promotions at 50 with flag 1, 110
                // with flag 0 and 150 with flag 1. Only the 50 one passes (110 > 100, 150 > 120),
                // and DESC with LIMIT 1 returns the largest threshold that is met.
                sql = string.Format(@"SELECT  A.Id
                                                   ,A.ShresholdAmt
                                                   ,A.ProfitAmt
                                                   ,A.MultiplicateFlag
                                                   ,A.PromotionAmtFlag
                                                   ,A.LimitedTimes
                                              FROM Promotion A
                                             WHERE A.PromotionModel='6' AND PromotionFun='43'	
	                                               AND {0}
                                                   AND ( (ShresholdAmt<={1} AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<={2} AND PromotionAmtFlag='0' )  ) 
	                                               ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC   LIMIT 1 ", PublicFliter(VipClsId), money, _money);
            }
            else
            {
                // Here there is no amount test, and money and _money are ignored. LIMIT 1 returns
                // the promotion with the largest ShresholdAmt whatever the trade amount is, so the
                // caller must compare it with the amount itself.
                sql = string.Format(@"SELECT  A.Id
                                                   ,A.ShresholdAmt
                                                   ,A.ProfitAmt
                                                   ,A.MultiplicateFlag
                                                   ,A.PromotionAmtFlag
                                                   ,A.LimitedTimes
                                              FROM Promotion A
                                             WHERE A.PromotionModel='6' AND PromotionFun='43'	
	                                               AND {0}
	                                               ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC   LIMIT 1 ", PublicFliter(VipClsId));
            }

            // Both branches bind the same parameters. The isOld choice only changes the SQL text.
            List<System.Data.SQLite.SQLiteParameter> parameter = new List<System.Data.SQLite.SQLiteParameter>();
            // Comma-wrapped LIKE pattern for the branch, available to the PublicFliter fragment.
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipClsId", VipClsId ?? ""));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipId", VipId));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", ((int)dateTimeNow.DayOfWeek).ToString("d")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Day", dateTimeNow.Day.ToString()));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Day", Birthday_Day));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Month", Birthday_Month));

            // At most one row comes back, because both queries end in LIMIT 1.
            dt = SQLiteHelper.ExecuteDataTable_Base(sql, parameter.ToArray());
            return dt;
        }

        /// <summary>
        /// 商品满赠送
        /// </summary>
        ///<param name="vipMain">Vip实例</param>
        public DataTable ItemFullCertificate(String BranchId, Vip vipMain)
        {
            // Stays empty when there is no function-49 promotion.
            DataTable dt = new DataTable();
            // Same pre-check as the other gift methods, keyed on PromotionFun 49.
            List<DataRow> promotionWayList = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "49").ToList();
            if (promotionWayList.Count() == 0)
            {
                return dt;
            }

            // One clock reading for all of this query's time parameters.
            DateTime dateTimeNow = DateTime.Now;

            String VipClsId = string.Empty;
            String Birthday_Day = string.Empty;
            String Birthday_Month = string.Empty;
            String VipId = "";
            if (vipMain != null)
            {
                VipId = vipMain.Id;
                // The empty class id used for a missing member or class goes to PublicFliter
                // unchanged.
                VipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // The placeholder dates 0001-01-01 and 1900-01-01 are treated as having no
                // birthday.
                if (!String.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    Birthday_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    Birthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Like CountItemCertificate, this left-joins PromotionEntry and returns one row per
            // effective entry, with item id, barcode and threshold quantity. A promotion with no
            // entries still appears once, with null entry columns. There is no LIMIT, and the
            // threshold, date and id ordering are all descending.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,B.ItemId
                                                        ,B.Barcode
                                                        ,B.ThresholdQty
                                                        ,A.LimitedTimes
                                                       FROM Promotion A
                                                              LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                              WHERE A.PromotionModel='6' AND PromotionFun='49'	
	                                                         AND {0}	
	                                                         ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ", PublicFliter(VipClsId));

            // Parameters match the other gift methods, so the shared filter fragment finds every
            // value it may need.
            List<System.Data.SQLite.SQLiteParameter> parameter = new List<System.Data.SQLite.SQLiteParameter>();
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipClsId", VipClsId ?? ""));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipId", VipId));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", ((int)dateTimeNow.DayOfWeek).ToString("d")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Day", dateTimeNow.Day.ToString()));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Day", Birthday_Day));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Month", Birthday_Month));

            // Every row, one or more per promotion, goes back to the caller. Grouping rows by Id
            // is the caller's job.
            dt = SQLiteHelper.ExecuteDataTable_Base(sql, parameter.ToArray());
            return dt;
        }

        /// <summary>
        /// 品牌满赠送
        /// </summary>
        ///<param name="vipMain">Vip实例</param>
        public DataTable BrandFullCertificate(String BranchId, Vip vipMain)
        {
            // This empty table is the result when there is no function-47 promotion.
            DataTable dt = new DataTable();
            // Skips the query when promotionWayDt lists no PromotionFun 47.
            List<DataRow> promotionWayList = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "47").ToList();
            if (promotionWayList.Count() == 0)
            {
                return dt;
            }

            // A single instant feeds the date, weekday, day and HHmm values.
            DateTime dateTimeNow = DateTime.Now;

            String VipClsId = string.Empty;
            String Birthday_Day = string.Empty;
            String Birthday_Month = string.Empty;
            String VipId = "";
            if (vipMain != null)
            {
                VipId = vipMain.Id;
                // A null VipClsMode gives an empty class id rather than an exception.
                VipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Unset birthdays, meaning the two placeholder dates, leave Birthday_Day and
                // Birthday_Month empty.
                if (!String.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    Birthday_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    Birthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // One row per function-47 promotion from Promotion alone, with PromotionWayStr and
            // LimitedTimes and no entry rows. Rows are ordered by highest threshold, then newest
            // OperDate, then highest Id.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,A.PromotionWayStr
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='6' AND PromotionFun='47'	
	                                                         AND {0}	
	                                                         ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ", PublicFliter(VipClsId));

            // The bound set is the same as in the other gift methods. Only the PublicFliter
            // fragment can use it, since the SQL text names none of these parameters.
            List<System.Data.SQLite.SQLiteParameter> parameter = new List<System.Data.SQLite.SQLiteParameter>();
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipClsId", VipClsId ?? ""));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipId", VipId));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", ((int)dateTimeNow.DayOfWeek).ToString("d")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Day", dateTimeNow.Day.ToString()));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Day", Birthday_Day));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Month", Birthday_Month));

            // The full result goes back, sorted as above.
            dt = SQLiteHelper.ExecuteDataTable_Base(sql, parameter.ToArray());
            return dt;
        }

        /// <summary>
        /// 类别满赠送
        /// </summary>
        ///<param name="vipMain">Vip实例</param>
        public DataTable ClsFullCertificate(String BranchId, Vip vipMain)
        {
            // Returned empty, with no query, when there is no function-48 promotion.
            DataTable dt = new DataTable();
            // The pre-check uses PromotionFun 48.
            List<DataRow> promotionWayList = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "48").ToList();
            if (promotionWayList.Count() == 0)
            {
                return dt;
            }

            // All time parameters come from this one reading.
            DateTime dateTimeNow = DateTime.Now;

            String VipClsId = string.Empty;
            String Birthday_Day = string.Empty;
            String Birthday_Month = string.Empty;
            String VipId = "";
            if (vipMain != null)
            {
                VipId = vipMain.Id;
                // Empty when the member has no class. VipClsMode.Id may still be null, which the
                // ?? below handles for the parameter.
                VipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // The birthday is parsed only after the empty check. A non-empty value that does
                // not parse makes Convert.ToDateTime throw.
                if (!String.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    Birthday_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    Birthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Same one-row-per-promotion query as the brand and category variants, for function
            // 48. It returns PromotionWayStr and LimitedTimes with the largest ShresholdAmt first.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,A.PromotionWayStr
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='6' AND PromotionFun='48'	
	                                                          AND {0}	
	                                                         ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  ", PublicFliter(VipClsId));

            // Comma-wrapped branch pattern plus the member, birthday and clock values, all for use
            // by the PublicFliter fragment.
            List<System.Data.SQLite.SQLiteParameter> parameter = new List<System.Data.SQLite.SQLiteParameter>();
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipClsId", VipClsId ?? ""));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@VipId", VipId));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndDate", dateTimeNow.ToString("yyyy-MM-dd")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@WeekDay", ((int)dateTimeNow.DayOfWeek).ToString("d")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@BeginTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@EndTime", dateTimeNow.ToString("HHmm")));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Day", dateTimeNow.Day.ToString()));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Day", Birthday_Day));
            parameter.Add(new System.Data.SQLite.SQLiteParameter("@Birthday_Month", Birthday_Month));

            // Returns the helper's table with every matching promotion, in the query's order.
            dt = SQLiteHelper.ExecuteDataTable_Base(sql, parameter.ToArray());
            return dt;
        }
    }
}
