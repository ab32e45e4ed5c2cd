/*
 * Queries the local SQLite Promotion table for gift promotions of model '4', with one public
 * method per PromotionFun code (13, 14, 15, 31, 32, 33, 34), and returns the matching rows as a
 * DataTable. Each method first checks the in-memory promotionWayDt table for a row carrying its
 * code. If there is none, it returns an empty table with no columns and does not touch the
 * database. Otherwise it derives the VIP's id, class and birthday month and day, and appends the
 * condition PublicFliter builds from the class. It then binds the current date, weekday and time
 * as named parameters and runs the query through ExecuteDataTable_Base. Rows come back highest
 * ShresholdAmt first, then latest OperDate, then highest Id; the two whole-order methods can
 * narrow this to the one row the given amounts reach.
 */
namespace MiraRen
{
    using JalnoVo;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Linq;

    public partial class PromotionDao : SQLiteHelper
    {
        /// <summary>
        /// Returns every eligible PromotionFun '14' promotion, including its PromotionWayStr,
        /// ordered so the first row has the highest threshold. A null vipMain still runs the query,
        /// with empty VIP id, class and birthday values.
        /// </summary>
        public DataTable BrandGift(string BranchId, Vip vipMain)
        {
            var table = new DataTable();
            // The query is skipped when promotionWayDt holds no row for code '14'. ToString on a
            // DBNull cell gives an empty string, so such a row never matches.
            var rows = (from a in promotionWayDt.AsEnumerable()
                        where a["PromotionFun"].ToString() == "14"
                        select a).ToList();
            if (rows.Count() == 0)
            {
                // This early table has no columns at all, so callers should test Rows.Count before
                // looking up columns by name.
                return table;
            }
            // Captured once so every date and time parameter below describes the same instant,
            // even if the clock crosses a minute or midnight while they are built.
            var now = DateTime.Now;
            var vipCls = string.Empty;
            var vipBirthMonth_Day = string.Empty;
            var vipBirthMonth = string.Empty;
            var vipID = "";
            if (vipMain != null)
            {
                // vipID stays an empty string for sales without a VIP, so the VIP-id parameter
                // binds null only when vipMain.Id itself is null.
                vipID = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Birthdays that are empty, or parse to 0001-01-01 (DateTime.MinValue) or
                // 1900-01-01, count as unknown and leave both birthday parameters empty. A
                // non-empty string that is not a date makes Convert.ToDateTime throw a
                // FormatException out of the method.
                if (!string.IsNullOrEmpty(vipMain.Birthday) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    // For a birthday of 1990-03-08 this gives "03-08", and the month alone gives
                    // "03"; both are zero-padded, fixed-width text.
                    vipBirthMonth_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthMonth = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // string.Format gets no arguments here, so the text passes through unchanged as long
            // as it holds no braces. The PublicFliter(vipCls) fragment follows an AND, so it has
            // to be a complete boolean condition.
            var str = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.PromotionWayStr
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='4' AND PromotionFun='14'	
	                                                        AND " + PublicFliter(vipCls) + @"
	                                                         ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC   ");
            var sqls = new List<SQLiteParameter>();
            // BranchId is wrapped in commas and % wildcards. For "07" the value is "%,07,%". Under
            // a LIKE comparison this matches a list such as ",03,07," but not ",107,", so first
            // and last entries match only if the stored list also has outer commas.
            sqls.Add(new SQLiteParameter("@BrandId", '%' + "," + BranchId + ',' + '%'));
            // The ?? only matters when VipClsMode.Id is itself null; otherwise vipCls already
            // holds a string.
            sqls.Add(new SQLiteParameter("@VipClsId", vipCls ?? ""));
            sqls.Add(new SQLiteParameter("@VipId", vipID));
            // Begin and end dates get the same value so that one instant can be tested against a
            // stored range. yyyy-MM-dd text sorts lexically in date order.
            sqls.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, so a Wednesday binds "3".
            sqls.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));
            // 24-hour HHmm, so 2:05 pm binds "1405"; the same value goes to both begin and end
            // time.
            sqls.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));
            // Day of month without padding: the 5th binds "5", not "05".
            sqls.Add(new SQLiteParameter("@Day", now.Day.ToString()));
            sqls.Add(new SQLiteParameter("@Birthday_Day", vipBirthMonth_Day));
            sqls.Add(new SQLiteParameter("@Birthday_Month", vipBirthMonth));

            // All eleven parameters are passed, although the literal SQL above names none of them
            // directly.
            table = ExecuteDataTable_Base(str, sqls.ToArray());
            return table;
        }

        /// <summary>
        /// Same flow as BrandGift, but for PromotionFun '15'. The query and parameters differ from
        /// that method only in the code, so a change to the shared filtering has to be repeated in
        /// each copy.
        /// </summary>
        public DataTable CategoryGift(string BranchId, Vip vipMain)
        {
            var table = new DataTable();
            // Precheck on code '15'; if the code is missing, the method returns an empty table
            // without a query.
            var rows = (from a in promotionWayDt.AsEnumerable()
                        where a["PromotionFun"].ToString() == "15"
                        select a).ToList();
            if (rows.Count() == 0)
            {
                return table;
            }
            var now = DateTime.Now;
            var vipCls = string.Empty;
            var vipBirthMonth_Day = string.Empty;
            var vipBirthMonth = string.Empty;
            var vipID = "";
            if (vipMain != null)
            {
                vipID = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Same birthday rule as the other methods: unknown or placeholder dates leave
                // @Birthday_Day and @Birthday_Month empty.
                if (!string.IsNullOrEmpty(vipMain.Birthday) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    vipBirthMonth_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthMonth = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // OperDate and then Id break ties between promotions with equal ShresholdAmt, so the
            // order stays deterministic even when two promotions share a threshold and a date.
            var str = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.PromotionWayStr
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='4' AND PromotionFun='15'	
	                                                        AND " + PublicFliter(vipCls) + @"
	                                                         ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  ");
            var sqls = new List<SQLiteParameter>();
            // Same comma-wrapped branch pattern as in BrandGift, e.g. "%,07,%" for branch "07".
            sqls.Add(new SQLiteParameter("@BrandId", '%' + "," + BranchId + ',' + '%'));
            sqls.Add(new SQLiteParameter("@VipClsId", vipCls ?? ""));
            sqls.Add(new SQLiteParameter("@VipId", vipID));
            sqls.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));
            sqls.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@Day", now.Day.ToString()));
            sqls.Add(new SQLiteParameter("@Birthday_Day", vipBirthMonth_Day));
            sqls.Add(new SQLiteParameter("@Birthday_Month", vipBirthMonth));

            table = ExecuteDataTable_Base(str, sqls.ToArray());
            return table;
        }

        /// <summary>
        /// Looks up the single best PromotionFun '31' promotion. money is tested against thresholds
        /// whose PromotionAmtFlag is '1', and _money against those whose flag is '0'. isOld chooses
        /// whether that test runs in SQL or is skipped.
        /// </summary>
        public DataTable AllCountGift(string BranchId, Vip vipMain, double money, double _money, bool isOld = true)
        {
            var table = new DataTable();
            // Precheck on code '31'; without it, the method returns a column-less empty table even
            // when amounts are given.
            var rows = (from a in promotionWayDt.AsEnumerable()
                        where a["PromotionFun"].ToString() == "31"
                        select a).ToList();
            if (rows.Count() == 0)
            {
                return table;
            }
            var now = DateTime.Now;
            var vipCls = string.Empty;
            var vipBirthMonth_Day = string.Empty;
            var vipBirthMonth = string.Empty;
            var vipID = "";
            if (vipMain != null)
            {
                vipID = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    vipBirthMonth_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthMonth = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            var str = "";
            // With isOld true, a promotion qualifies only if the matching amount reaches its
            // threshold, and LIMIT 1 keeps the highest of those. Example: money 120, _money 80. A
            // threshold-110 promotion with flag '0' fails (110 > 80), a threshold-100 one with
            // flag '1' passes (100 <= 120), so the threshold-100 row is returned.
            if (isOld)
            {
                str = string.Format(@"SELECT  A.Id
                                                   ,A.ShresholdAmt
                                                   ,A.MultiplicateFlag
                                                   ,A.PromotionAmtFlag
                                              FROM Promotion A
                                             WHERE A.PromotionModel='4' AND PromotionFun='31'	
	                                               AND " + PublicFliter(vipCls) + @"
                                 AND ( (ShresholdAmt<=@Money AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<=@Money2 AND PromotionAmtFlag='0' )  ) 
	                                                         ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC   LIMIT 1 ");
            }
            else
            {
                // Without the amount test, the row with the highest ShresholdAmt is returned even
                // if neither amount reaches it. The caller then has to compare ShresholdAmt
                // against the sale itself.
                str = string.Format(@"SELECT  A.Id
                                                   ,A.ShresholdAmt
                                                   ,A.MultiplicateFlag
                                                   ,A.PromotionAmtFlag
                                              FROM Promotion A
                                             WHERE A.PromotionModel='4' AND PromotionFun='31'	
	                                               AND " + PublicFliter(vipCls) + @"
	                                               ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC   LIMIT 1 ");
            }
            var sqls = new List<SQLiteParameter>();
            sqls.Add(new SQLiteParameter("@BrandId", '%' + "," + BranchId + ',' + '%'));
            sqls.Add(new SQLiteParameter("@VipClsId", vipCls ?? ""));
            sqls.Add(new SQLiteParameter("@VipId", vipID));
            sqls.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));
            sqls.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@Day", now.Day.ToString()));
            sqls.Add(new SQLiteParameter("@Birthday_Day", vipBirthMonth_Day));
            sqls.Add(new SQLiteParameter("@Birthday_Month", vipBirthMonth));
            // @Money and @Money2 are bound in both branches, though only the isOld query names
            // them. A PromotionAmtFlag other than '0' or '1' fails both sides of the amount test.
            sqls.Add(new SQLiteParameter("@Money", money));
            sqls.Add(new SQLiteParameter("@Money2", _money));

            table = ExecuteDataTable_Base(str, sqls.ToArray());

            return table;
        }

        /// <summary>
        /// Returns PromotionFun '34' promotions joined to their entries, giving ItemId and Barcode
        /// in place of PromotionWayStr, with one row per matching entry.
        /// </summary>
        public DataTable ItemFullGift(string BranchId, Vip vipMain)
        {
            var table = new DataTable();
            var rows = (from a in promotionWayDt.AsEnumerable()
                        where a["PromotionFun"].ToString() == "34"
                        select a).ToList();
            if (rows.Count() == 0)
            {
                return table;
            }
            var now = DateTime.Now;
            var vipCls = string.Empty;
            var vipBirthMonth_Day = string.Empty;
            var vipBirthMonth = string.Empty;
            var vipID = "";
            if (vipMain != null)
            {
                vipID = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    vipBirthMonth_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthMonth = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // EffectFlag='1' sits in the join condition, but B.Flag='0' sits in WHERE. A promotion
            // therefore appears only if it has at least one entry with EffectFlag '1' and Flag
            // '0'. A promotion with several such entries repeats its A columns on each row, still
            // ordered by threshold first.
            var str = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,B.ItemId
                                                        ,B.Barcode
                                                       FROM Promotion A
                                                              LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                              WHERE A.PromotionModel='4' AND PromotionFun='34'	
	                                                        AND " + PublicFliter(vipCls) + @"
                                                            AND B.Flag='0'
	                                                         ORDER BY A.ShresholdAmt DESC,A.OperDate DESC  ,A.Id DESC  ");
            var sqls = new List<SQLiteParameter>();
            // Same branch pattern and VIP parameters as the other gift lookups; the join adds no
            // parameters of its own.
            sqls.Add(new SQLiteParameter("@BrandId", '%' + "," + BranchId + ',' + '%'));
            sqls.Add(new SQLiteParameter("@VipClsId", vipCls ?? ""));
            sqls.Add(new SQLiteParameter("@VipId", vipID));
            sqls.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));
            sqls.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@Day", now.Day.ToString()));
            sqls.Add(new SQLiteParameter("@Birthday_Day", vipBirthMonth_Day));
            sqls.Add(new SQLiteParameter("@Birthday_Month", vipBirthMonth));

            table = ExecuteDataTable_Base(str, sqls.ToArray());
            return table;
        }

        /// <summary>
        /// Returns every eligible PromotionFun '32' promotion with its PromotionWayStr, highest
        /// threshold first. Unlike the whole-order methods, it has no amount test and no LIMIT, so
        /// all qualifying rows come back.
        /// </summary>
        public DataTable BrandFullGift(string BranchId, Vip vipMain)
        {
            var table = new DataTable();
            // Precheck on code '32' against promotionWayDt; with no such row, the database is not
            // queried.
            var rows = (from a in promotionWayDt.AsEnumerable()
                        where a["PromotionFun"].ToString() == "32"
                        select a).ToList();
            if (rows.Count() == 0)
            {
                return table;
            }
            var now = DateTime.Now;
            var vipCls = string.Empty;
            var vipBirthMonth_Day = string.Empty;
            var vipBirthMonth = string.Empty;
            var vipID = "";
            if (vipMain != null)
            {
                vipID = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    vipBirthMonth_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthMonth = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Ordering puts the largest ShresholdAmt first, so a caller scanning for the first
            // threshold the sale reaches gets the highest such promotion.
            var str = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.PromotionWayStr
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='4' AND PromotionFun='32'	
	                                                        AND " + PublicFliter(vipCls) + @"
	                                                         ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC   ");
            var sqls = new List<SQLiteParameter>();
            sqls.Add(new SQLiteParameter("@BrandId", '%' + "," + BranchId + ',' + '%'));
            sqls.Add(new SQLiteParameter("@VipClsId", vipCls ?? ""));
            sqls.Add(new SQLiteParameter("@VipId", vipID));
            sqls.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));
            sqls.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@Day", now.Day.ToString()));
            sqls.Add(new SQLiteParameter("@Birthday_Day", vipBirthMonth_Day));
            sqls.Add(new SQLiteParameter("@Birthday_Month", vipBirthMonth));

            table = ExecuteDataTable_Base(str, sqls.ToArray());
            return table;
        }

        /// <summary>
        /// Same as BrandFullGift, but for PromotionFun '33': all qualifying rows, highest
        /// ShresholdAmt first, with no amount filtering in SQL.
        /// </summary>
        public DataTable ClsFullGift(string BranchId, Vip vipMain)
        {
            var table = new DataTable();
            var rows = (from a in promotionWayDt.AsEnumerable()
                        where a["PromotionFun"].ToString() == "33"
                        select a).ToList();
            if (rows.Count() == 0)
            {
                return table;
            }
            var now = DateTime.Now;
            var vipCls = string.Empty;
            var vipBirthMonth_Day = string.Empty;
            var vipBirthMonth = string.Empty;
            var vipID = "";
            if (vipMain != null)
            {
                vipID = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Birthday handling matches the other methods; a Birthday string that is not a
                // date throws here before any query runs.
                if (!string.IsNullOrEmpty(vipMain.Birthday) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    vipBirthMonth_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthMonth = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            // Same column set as BrandFullGift, so both results can be read by the same column
            // names.
            var str = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.PromotionWayStr
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='4' AND PromotionFun='33'	
	                                                        AND " + PublicFliter(vipCls) + @"
	                                                         ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  ");
            var sqls = new List<SQLiteParameter>();
            sqls.Add(new SQLiteParameter("@BrandId", '%' + "," + BranchId + ',' + '%'));
            sqls.Add(new SQLiteParameter("@VipClsId", vipCls ?? ""));
            sqls.Add(new SQLiteParameter("@VipId", vipID));
            sqls.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));
            sqls.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@Day", now.Day.ToString()));
            sqls.Add(new SQLiteParameter("@Birthday_Day", vipBirthMonth_Day));
            sqls.Add(new SQLiteParameter("@Birthday_Month", vipBirthMonth));

            table = ExecuteDataTable_Base(str, sqls.ToArray());
            return table;
        }

        /// <summary>
        /// Counterpart of AllCountGift for PromotionFun '13', with the same isOld switch, the same
        /// amount-and-flag pairing and a single-row result.
        /// </summary>
        public DataTable AllGift(string BranchId, Vip vipMain, double money, double _money, bool isOld = true)
        {
            var table = new DataTable();
            var rows = (from a in promotionWayDt.AsEnumerable()
                        where a["PromotionFun"].ToString() == "13"
                        select a).ToList();
            if (rows.Count() == 0)
            {
                return table;
            }
            var now = DateTime.Now;
            var vipCls = string.Empty;
            var vipBirthMonth_Day = string.Empty;
            var vipBirthMonth = string.Empty;
            var vipID = "";
            if (vipMain != null)
            {
                vipID = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0) && (Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    vipBirthMonth_Day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    vipBirthMonth = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            var str = "";
            // isOld defaults to true, so callers passing only the amounts get the filtered query.
            // Example: money 50, _money 200, with promotions at 150 (flag '0') and 60 (flag '1').
            // 150 <= 200 qualifies and 60 > 50 does not, so the 150 row is returned.
            if (isOld)
            {
                str = string.Format(@"SELECT  A.Id
                                                   ,A.ShresholdAmt
                                                   ,A.MultiplicateFlag
                                                   ,A.PromotionAmtFlag
                                              FROM Promotion A
                                             WHERE A.PromotionModel='4' AND PromotionFun='13'	
	                                               AND " + PublicFliter(vipCls) + @"
                                                   AND ( (ShresholdAmt<=@Money AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<=@Money2 AND PromotionAmtFlag='0' )  ) 
	                                               ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  LIMIT 1 ");
            }
            else
            {
                // Amounts are ignored here; the result is the top promotion by threshold, date and
                // Id, or no row at all.
                str = string.Format(@"SELECT  A.Id
                                                   ,A.ShresholdAmt
                                                   ,A.MultiplicateFlag
                                                   ,A.PromotionAmtFlag
                                              FROM Promotion A
                                             WHERE A.PromotionModel='4' AND PromotionFun='13'	
	                                               AND " + PublicFliter(vipCls) + @"
	                                               ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  LIMIT 1 ");
            }
            var sqls = new List<SQLiteParameter>();
            sqls.Add(new SQLiteParameter("@BrandId", '%' + "," + BranchId + ',' + '%'));
            sqls.Add(new SQLiteParameter("@VipClsId", vipCls ?? ""));
            sqls.Add(new SQLiteParameter("@VipId", vipID));
            sqls.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));
            sqls.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));
            sqls.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));
            sqls.Add(new SQLiteParameter("@Day", now.Day.ToString()));
            sqls.Add(new SQLiteParameter("@Birthday_Day", vipBirthMonth_Day));
            sqls.Add(new SQLiteParameter("@Birthday_Month", vipBirthMonth));
            // The amount test uses <=, so a threshold equal to the amount qualifies. For money
            // 100, a flag-'1' promotion at exactly 100 is returned.
            sqls.Add(new SQLiteParameter("@Money", money));
            sqls.Add(new SQLiteParameter("@Money2", _money));

            // An empty result means no PromotionFun '13' row passed the filters, or, in the isOld
            // query, none was reached by the amounts.
            table = ExecuteDataTable_Base(str, sqls.ToArray());
            return table;
        }
    }
}
