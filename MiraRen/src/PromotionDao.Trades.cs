/*
 * Looks up active "PromotionModel 5" promotions in the local SQLite store, one public method per
 * PromotionFun code: 20, 18, 19, 35, 38, 36 and 37, then 17. Each method first checks the
 * class-level promotionWayDt table for its code and returns an empty DataTable without touching
 * the database if the code is not there, so promotionWayDt must be loaded before any of these
 * calls. Otherwise it builds member context from the optional Vip (id, class id, birthday
 * month-day and month) and time context from a single DateTime.Now reading. It splices the SQL
 * fragment returned by PublicFliter(vipClsId) into the WHERE clause and runs the query through
 * ExecuteDataTable_Base. Every query sorts by ShresholdAmt descending, then OperDate and Id
 * descending. The two methods that take sale amounts (codes 35 and 17) filter thresholds against
 * those amounts and return at most one row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using JalnoVo;
using VelleVel;

namespace MiraRen
{
    public partial class PromotionDao : SQLiteHelper
    {
        //异样换购
        public DataTable DestineItemtrade(string BranchId, Vip vipMain)
        {
            // Handed back untouched when the early exit below fires, so callers always get a
            // DataTable, never null, and an empty one means no applicable promotion.
            DataTable promotionDestineItemtrade = new DataTable();

            // promotionWayDt is shared class state filled elsewhere. The gate compares the string
            // form of each row's PromotionFun exactly with "20", so only an exact text match lets
            // the query run.
            var checkHasPromotionWay = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "20").ToList();

            if (checkHasPromotionWay == null || checkHasPromotionWay.Count() == 0)
            {
                // Skips the database round-trip entirely when this store has no promotion way with
                // this code configured.
                return promotionDestineItemtrade;
            }

            // Read once so the date, weekday, time and day parameters all describe the same
            // instant, even if the clock crosses a minute or midnight while the list is built.
            var currentTime = DateTime.Now;
            // These stay empty when vipMain is null, so a non-member sale binds empty strings for
            // every member-related parameter and passes an empty class id to PublicFliter.
            string vipClsId = string.Empty;
            string vipBirthday_Monthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            var _vipId = "";
            if (vipMain != null)
            {
                _vipId = vipMain.Id;
                // A VIP without a class object gets an empty class id. VipClsMode.Id itself may
                // still be null, which the coalesce on @VipClsId covers.
                vipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // The birthday is used only when it parses to something other than the
                // placeholders 0001-01-01 00:00 or 1900-01-01 00:00. The match is exact, so a
                // placeholder date carrying a non-midnight time is accepted. Convert.ToDateTime
                // throws FormatException on a non-empty string it cannot parse, and nothing here
                // catches it.
                if (
                        !string.IsNullOrEmpty(vipMain.Birthday) &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0
                    )
                {
                    // For a birthday of "1990-03-07" this gives "03-07", and the next line gives
                    // "03". Both are zero-padded, so they only equal other zero-padded month and
                    // day text.
                    vipBirthday_Monthday = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            /**
                * VipId %，,品牌，%
                * currentTime.DayOfWeek.ToString("d") //（0 代表周日，6代表周六）
            */
            var sqlStr = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,B.ItemId
                                                        ,B.Barcode
                                                        ,B.ThresholdQty
                                                       FROM Promotion A
                                                            LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                            WHERE A.PromotionModel='5' AND PromotionFun='20'	
	                                                        AND {0}
                                                            AND B.Flag='0'
	                                                        ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ", PublicFliter(vipClsId));
            // The query above has {0} replaced by PublicFliter's SQL. None of the parameters below
            // appear in the visible SQL text, so only that fragment can reference them. Because
            // B.Flag='0' sits in WHERE rather than in the ON clause, a promotion with no matching
            // effective entry yields no row, and a promotion with several entries yields one row
            // per entry.
            List<SQLiteParameter> ListSQLiteParameter = new List<SQLiteParameter>();
            // Wraps the branch id in commas and % wildcards. For example, "003" becomes "%,003,%",
            // which as a LIKE pattern matches ",003," inside a comma-separated list but not
            // ",0031,". A stored list only matches if the id has a comma on each side. A null
            // BranchId concatenates as empty, giving "%,,%".
            ListSQLiteParameter.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipId", _vipId));
            // Begin and end dates receive the same value, today in zero-padded yyyy-MM-dd form.
            // Text comparison on that form orders the same way as the calendar.
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndDate", currentTime.ToString("yyyy-MM-dd")));
            // Casting to int before formatting makes "d" print the number ("0" to "6") rather than
            // the enum name such as "Sunday".
            ListSQLiteParameter.Add(new SQLiteParameter("@WeekDay", ((int)currentTime.DayOfWeek).ToString("d")));
            // 24-hour, zero-padded clock text: 9:05 becomes "0905" and 14:30 becomes "1430". The
            // same value is bound to @EndTime, so the current minute is tested against both ends
            // of a window.
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndTime", currentTime.ToString("HHmm")));
            // Unlike the other parameters this is not zero-padded: the 5th gives "5" and the 15th
            // gives "15".
            ListSQLiteParameter.Add(new SQLiteParameter("@Day", currentTime.Day.ToString()));
            // Empty for non-members and for placeholder or missing birthdays, as set above.
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Day", vipBirthday_Monthday));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // The result of ExecuteDataTable_Base replaces the empty table created at the start.
            promotionDestineItemtrade = ExecuteDataTable_Base(sqlStr, ListSQLiteParameter.ToArray());

            return promotionDestineItemtrade;
        }

        //整单换购 
        public DataTable Brandtrade(string BranchId, Vip vipMain)
        {
            DataTable promotionBrandtrade = new DataTable();

            // Gate code '18'. With no matching promotion way the method returns before building
            // any parameters.
            var checkHasPromotionWay = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "18").ToList();

            if (checkHasPromotionWay == null || checkHasPromotionWay.Count() == 0)
            {
                return promotionBrandtrade;
            }

            // One clock reading feeds every time-based parameter below.
            var currentTime = DateTime.Now;
            string vipClsId = string.Empty;
            string vipBirthday_Monthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            var _vipId = "";
            // A null vipMain leaves id, class and birthday strings empty.
            if (vipMain != null)
            {
                _vipId = vipMain.Id;
                vipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Same placeholder-birthday exclusion as above; an unparsable birthday string
                // throws here too.
                if (
                        !string.IsNullOrEmpty(vipMain.Birthday) &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0
                    )
                {
                    vipBirthday_Monthday = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            /**
                * VipId %，,品牌，%
                * currentTime.DayOfWeek.ToString("d") //（0 代表周日，6代表周六）
            */
            var sqlStr = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.PromotionWayStr
                                                        FROM Promotion A
                                                            WHERE A.PromotionModel='5' AND PromotionFun='18'	
	                                                        AND {0}
	                                                        ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ", PublicFliter(vipClsId));
            // The query above has no amount filter and no LIMIT. Every promotion passing the
            // model, code and fragment conditions is returned, highest ShresholdAmt first, and
            // choosing among them is left to the caller.
            List<SQLiteParameter> ListSQLiteParameter = new List<SQLiteParameter>();
            // Same comma-wrapped LIKE pattern as above, e.g. "%,003,%" for branch "003".
            ListSQLiteParameter.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipId", _vipId));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndDate", currentTime.ToString("yyyy-MM-dd")));
            // Weekday as "0" to "6" from the integer value of DayOfWeek.
            ListSQLiteParameter.Add(new SQLiteParameter("@WeekDay", ((int)currentTime.DayOfWeek).ToString("d")));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@Day", currentTime.Day.ToString()));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Day", vipBirthday_Monthday));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Empty result here means nothing matched the query, as opposed to the early exit,
            // which skips the query entirely.
            promotionBrandtrade = ExecuteDataTable_Base(sqlStr, ListSQLiteParameter.ToArray());

            return promotionBrandtrade;
        }

        //整单分类换购
        public DataTable Categorytrade(string BranchId, Vip vipMain)
        {
            DataTable promotionCategorytrade = new DataTable();

            // Gate code '19' checked against promotionWayDt before any database work.
            var checkHasPromotionWay = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "19").ToList();

            if (checkHasPromotionWay == null || checkHasPromotionWay.Count() == 0)
            {
                return promotionCategorytrade;
            }

            // Single time snapshot for all time parameters.
            var currentTime = DateTime.Now;
            string vipClsId = string.Empty;
            string vipBirthday_Monthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            var _vipId = "";
            if (vipMain != null)
            {
                _vipId = vipMain.Id;
                vipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Birthday used only when it is neither empty nor one of the two exact placeholder
                // values.
                if (
                        !string.IsNullOrEmpty(vipMain.Birthday) &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0
                    )
                {
                    vipBirthday_Monthday = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            /**
                * VipId %，,品牌，%
                * currentTime.DayOfWeek.ToString("d") //（0 代表周日，6代表周六）
             */
            var sqlStr = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.PromotionWayStr
                                                        FROM Promotion A
                                                            WHERE A.PromotionModel='5' AND PromotionFun='19'	
	                                                        AND {0}
	                                                        ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  ", PublicFliter(vipClsId));
            // The query above returns all qualifying '19' promotions, sorted by threshold
            // descending with OperDate and Id as tie-breakers, so equal thresholds come out newest
            // first.
            List<SQLiteParameter> ListSQLiteParameter = new List<SQLiteParameter>();
            // Branch id wrapped as a comma-delimited LIKE pattern.
            ListSQLiteParameter.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipId", _vipId));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@WeekDay", ((int)currentTime.DayOfWeek).ToString("d")));
            // "HHmm" text for the current minute, bound to both the begin-time and end-time
            // parameters.
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@Day", currentTime.Day.ToString()));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Day", vipBirthday_Monthday));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Result replaces the empty placeholder table.
            promotionCategorytrade = ExecuteDataTable_Base(sqlStr, ListSQLiteParameter.ToArray());

            return promotionCategorytrade;
        }

        //整单金额满减 单笔 累计 品类
        public DataTable AllCounttrade(string BranchId, Vip vipMain, double money, double _money)
        {
            DataTable promotionAllCounttrade = new DataTable();

            // Gate code '35'. Without it, money and _money are ignored and an empty table returns.
            var checkHasPromotionWay = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "35").ToList();

            if (checkHasPromotionWay == null || checkHasPromotionWay.Count() == 0)
            {
                return promotionAllCounttrade;
            }

            // One clock reading for every time parameter.
            var currentTime = DateTime.Now;
            string vipClsId = string.Empty;
            string vipBirthday_Monthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            var _vipId = "";
            // Member fields stay empty for a null vipMain.
            if (vipMain != null)
            {
                _vipId = vipMain.Id;
                vipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Placeholder birthdays 0001-01-01 and 1900-01-01 at midnight are skipped; other
                // parsable values are used.
                if (
                        !string.IsNullOrEmpty(vipMain.Birthday) &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0
                    )
                {
                    vipBirthday_Monthday = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            /**
                * VipId %，,品牌，%
                * currentTime.DayOfWeek.ToString("d") //（0 代表周日，6代表周六）
                * 35整单金额满减（品类，累计，单笔）
             */
            var sqlStr = string.Format(@"SELECT  A.Id
                                                   ,A.ShresholdAmt
                                                   ,A.MultiplicateFlag
                                                   ,A.PromotionAmtFlag
                                              FROM Promotion A
                                             WHERE A.PromotionModel='5' AND PromotionFun='35'	
	                                               AND {0}
                                                   AND ( (ShresholdAmt<=@Money1 AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<=@Money2 AND PromotionAmtFlag='0' )  ) 
	                                               ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC   LIMIT 1 ", PublicFliter(vipClsId));
            // Worked case for the query above with money = 150 and _money = 80. A flag '1'
            // promotion at 100 qualifies (100 <= 150). A flag '0' promotion at 120 fails (120 >
            // 80). A flag '0' promotion at 50 qualifies. Descending ShresholdAmt puts the 100 row
            // first, and LIMIT 1 returns only it.
            List<SQLiteParameter> ListSQLiteParameter = new List<SQLiteParameter>();
            // Same "%,<branch>,%" pattern as the other methods.
            ListSQLiteParameter.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipId", _vipId));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndDate", currentTime.ToString("yyyy-MM-dd")));
            // Weekday number text from the cast DayOfWeek.
            ListSQLiteParameter.Add(new SQLiteParameter("@WeekDay", ((int)currentTime.DayOfWeek).ToString("d")));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@Day", currentTime.Day.ToString()));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Day", vipBirthday_Monthday));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Bound as a double and compared numerically with ShresholdAmt for flag '1' promotions
            // only.
            ListSQLiteParameter.Add(new SQLiteParameter("@Money1", money));
            // Bound as a double for flag '0' promotions. When both amounts fall below every
            // threshold, the result is an empty table.
            ListSQLiteParameter.Add(new SQLiteParameter("@Money2", _money));
            // Result holds zero or one row.
            promotionAllCounttrade = ExecuteDataTable_Base(sqlStr, ListSQLiteParameter.ToArray());

            return promotionAllCounttrade;
        }

        /*整单商品满增*/
        public DataTable ItemFulltrade(string BranchId, Vip vipMain)
        {
            DataTable promotionItemFulltrade = new DataTable();

            // Gate code '38' must exist in promotionWayDt for the query to run.
            var checkHasPromotionWay = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "38").ToList();
            if (checkHasPromotionWay == null || checkHasPromotionWay.Count() == 0)
            {
                return promotionItemFulltrade;
            }

            // Single snapshot of the current time.
            var currentTime = DateTime.Now;
            string vipClsId = string.Empty;
            string vipBirthday_Monthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            var _vipId = "";
            if (vipMain != null)
            {
                _vipId = vipMain.Id;
                vipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Only a real, parsable birthday fills the month-day and month strings.
                if (
                        !string.IsNullOrEmpty(vipMain.Birthday) &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0
                    )
                {
                    vipBirthday_Monthday = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            /**
                * VipId %，,品牌，%
                * currentTime.DayOfWeek.ToString("d") //（0 代表周日，6代表周六）
                * 满整单商品满增（如消费指定商品满200，加9.9元币餐拍1个）
            */
            var sqlStr = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,B.ItemId
                                                        ,B.Barcode
                                                        ,B.ThresholdQty
                                                       FROM Promotion A
                                                           LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                           WHERE A.PromotionModel='5' AND PromotionFun='38'	
	                                                       AND {0}
                                                           AND B.Flag='0'
	                                                       ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ", PublicFliter(vipClsId));
            // As in DestineItemtrade, a promotion with several entries yields several rows in the
            // query above, and one whose entries fail the effect or flag tests yields none.
            List<SQLiteParameter> ListSQLiteParameter = new List<SQLiteParameter>();
            // Comma-wrapped branch pattern for the PublicFliter fragment.
            ListSQLiteParameter.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipId", _vipId));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@WeekDay", ((int)currentTime.DayOfWeek).ToString("d")));
            // Zero-padded 24-hour time, e.g. "0905".
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@Day", currentTime.Day.ToString()));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Day", vipBirthday_Monthday));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Result replaces the empty placeholder.
            promotionItemFulltrade = ExecuteDataTable_Base(sqlStr, ListSQLiteParameter.ToArray());

            return promotionItemFulltrade;
        }

        /*整单品牌满增*/
        public DataTable BrandFulltrade(string BranchId, Vip vipMain)
        {
            DataTable promotionBrandFulltrade = new DataTable();

            // Gate code '36'.
            var checkHasPromotionWay = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "36").ToList();

            if (checkHasPromotionWay == null || checkHasPromotionWay.Count() == 0)
            {
                return promotionBrandFulltrade;
            }

            // Same clock snapshot for all time parameters.
            var currentTime = DateTime.Now;
            string vipClsId = string.Empty;
            string vipBirthday_Monthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            var _vipId = "";
            if (vipMain != null)
            {
                _vipId = vipMain.Id;
                vipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Birthday check identical to the other methods, including the uncaught parse
                // failure.
                if (
                        !string.IsNullOrEmpty(vipMain.Birthday) &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0
                    )
                {
                    vipBirthday_Monthday = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            /**
                * VipId %，,品牌，%
                * currentTime.DayOfWeek.ToString("d") //（0 代表周日，6代表周六）
                * 36整单品牌满增（品牌销售满多少变商品）
            */
            var sqlStr = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.PromotionWayStr
                                                        FROM Promotion A
                                                            WHERE A.PromotionModel='5' AND PromotionFun='36'	
	                                                        AND {0}
	                                                        ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ", PublicFliter(vipClsId));
            // The query above has no amount filter or limit, so all qualifying '36' promotions
            // return, highest threshold first.
            List<SQLiteParameter> ListSQLiteParameter = new List<SQLiteParameter>();
            // Branch id as a comma-delimited LIKE pattern.
            ListSQLiteParameter.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipId", _vipId));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@WeekDay", ((int)currentTime.DayOfWeek).ToString("d")));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndTime", currentTime.ToString("HHmm")));
            // Unpadded day-of-month text.
            ListSQLiteParameter.Add(new SQLiteParameter("@Day", currentTime.Day.ToString()));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Day", vipBirthday_Monthday));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Result replaces the empty placeholder.
            promotionBrandFulltrade = ExecuteDataTable_Base(sqlStr, ListSQLiteParameter.ToArray());

            return promotionBrandFulltrade;
        }
        /*整单分类满增*/
        public DataTable ClsFulltrade(string BranchId, Vip vipMain)
        {
            DataTable promotionClsFulltrade = new DataTable();

            // Gate code '37'.
            var checkHasPromotionWay = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "37").ToList();

            if (checkHasPromotionWay == null || checkHasPromotionWay.Count() == 0)
            {
                return promotionClsFulltrade;
            }

            // One time snapshot.
            var currentTime = DateTime.Now;
            string vipClsId = string.Empty;
            string vipBirthday_Monthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            var _vipId = "";
            if (vipMain != null)
            {
                _vipId = vipMain.Id;
                vipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Member birthday filled only for non-placeholder, parsable values.
                if (
                        !string.IsNullOrEmpty(vipMain.Birthday) &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0
                    )
                {
                    vipBirthday_Monthday = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            /**
                * VipId %，,品牌，%
                * currentTime.DayOfWeek.ToString("d") //（0 代表周日，6代表周六）
                * 37整单分类满增（分类销售满多少变商品）
             */
            var sqlStr = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.PromotionWayStr
                                                        FROM Promotion A
                                                            WHERE A.PromotionModel='5' AND PromotionFun='37'	
	                                                        AND {0}
	                                                        ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  ", PublicFliter(vipClsId));
            // The query above returns every qualifying '37' promotion, ordered by threshold, then
            // OperDate, then Id, all descending.
            List<SQLiteParameter> ListSQLiteParameter = new List<SQLiteParameter>();
            // Comma-wrapped branch pattern.
            ListSQLiteParameter.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipId", _vipId));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@WeekDay", ((int)currentTime.DayOfWeek).ToString("d")));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginTime", currentTime.ToString("HHmm")));
            // Same "HHmm" value as @BeginTime.
            ListSQLiteParameter.Add(new SQLiteParameter("@EndTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@Day", currentTime.Day.ToString()));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Day", vipBirthday_Monthday));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Result replaces the empty placeholder.
            promotionClsFulltrade = ExecuteDataTable_Base(sqlStr, ListSQLiteParameter.ToArray());

            return promotionClsFulltrade;
        }

        /*整单满减*/
        public DataTable Alltrade(string BranchId, Vip vipMain, double money, double _money)
        {
            DataTable promotionAlltrade = new DataTable();
            // Gate code '17' checked before any parameters are built.
            var checkHasPromotionWay = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "17").ToList();

            if (checkHasPromotionWay == null || checkHasPromotionWay.Count() == 0)
            {
                return promotionAlltrade;
            }

            // Single clock reading.
            var currentTime = DateTime.Now;
            string vipClsId = string.Empty;
            string vipBirthday_Monthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            var _vipId = "";
            // Non-member sales keep empty member strings.
            if (vipMain != null)
            {
                _vipId = vipMain.Id;
                vipClsId = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Placeholder and empty birthdays leave the birthday parameters empty.
                if (
                        !string.IsNullOrEmpty(vipMain.Birthday) &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 &&
                        Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0
                    )
                {
                    vipBirthday_Monthday = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Worked case with money = 0 and _money = 0: only promotions whose ShresholdAmt is 0
            // or below can pass either branch. Among ties on the highest qualifying threshold, the
            // newest OperDate and then the largest Id win the single LIMIT 1 row.
            var sqlStr = string.Format(@"SELECT  A.Id
                                                        ,A.ShresholdAmt
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                  FROM Promotion A
                                                 WHERE A.PromotionModel='5' AND 
                                                       PromotionFun='17' 
                                                       AND {0}
                                                       AND ((ShresholdAmt<=@Money1 AND 
                                                         PromotionAmtFlag='1' ) OR 
                                                        (ShresholdAmt<=@Money2 AND 
                                                         PromotionAmtFlag='0' ) )  
	                                          ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1 ", PublicFliter(vipClsId));
            List<SQLiteParameter> ListSQLiteParameter = new List<SQLiteParameter>();
            // "%,<branch>,%" pattern for the fragment.
            ListSQLiteParameter.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipClsId", vipClsId ?? ""));
            ListSQLiteParameter.Add(new SQLiteParameter("@VipId", _vipId));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginDate", currentTime.ToString("yyyy-MM-dd")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndDate", currentTime.ToString("yyyy-MM-dd")));
            // Weekday digit from the integer DayOfWeek.
            ListSQLiteParameter.Add(new SQLiteParameter("@WeekDay", ((int)currentTime.DayOfWeek).ToString("d")));
            ListSQLiteParameter.Add(new SQLiteParameter("@BeginTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@EndTime", currentTime.ToString("HHmm")));
            ListSQLiteParameter.Add(new SQLiteParameter("@Day", currentTime.Day.ToString()));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Day", vipBirthday_Monthday));
            ListSQLiteParameter.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Compared against ShresholdAmt only for PromotionAmtFlag '1' rows.
            ListSQLiteParameter.Add(new SQLiteParameter("@Money1", money));
            // Compared against ShresholdAmt only for PromotionAmtFlag '0' rows.
            ListSQLiteParameter.Add(new SQLiteParameter("@Money2", _money));
            // Result holds zero or one row and replaces the empty placeholder.
            promotionAlltrade = ExecuteDataTable_Base(sqlStr, ListSQLiteParameter.ToArray());

            return promotionAlltrade;
        }
    }
}
