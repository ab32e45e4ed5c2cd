/*
 * Looks up the full-discount promotion rules (PromotionModel 3) that apply right now for one
 * branch and an optional member, with one method per PromotionFun code: 10, 11, 9, 42, 40, 41 and
 * 39. Each method first checks the class's in-memory promotionWayDt table for a row with its code,
 * and returns an empty DataTable without querying SQLite when there is none. Otherwise it derives
 * the member's id, class id and birthday, plus the current date, time, weekday and day of month.
 * It then appends the PublicFliter condition for the member class and runs the query through
 * SQLiteHelper.ExecuteDataTable_Base with the same eleven parameters every time. The brand,
 * category and item variants LEFT JOIN effective PromotionEntry rows, so a promotion can yield
 * several rows, while the two order-level variants read only Promotion and return at most one row.
 * Every query sorts by highest ShresholdAmt, then newest OperDate, then highest Id.
 */
using Quanerel.Core;
using JalnoVo;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace MiraRen
{
    public partial class PromotionDao : SQLiteHelper
    {

        /// <summary>
        /// 品牌满折扣   PromotionFun=10      满折扣：商品价格X折扣，则X折扣为优待后的价格 
        /// </summary>
        public DataTable BrandFavorable(string BranchId, Vip vipMain)
        {

            // On the early return this table has no columns at all, so callers must test
            // Rows.Count before reading any column by name.
            DataTable tmp = new DataTable();

            // The check reads the cached promotionWayDt instead of the database. PromotionFun is
            // compared as text, so a stored 10 matches whether the column holds a number or a
            // string, and a DBNull (which becomes an empty string) never matches.
            var query = from r in promotionWayDt.AsEnumerable()
                        where r["PromotionFun"].ToString() == "10"
                        select r;
            // ToList materializes every match only to count it; the one thing that matters is
            // whether the count is zero.
            if (query.ToList().Count() == 0)
            {
                return tmp;
            }

            // The clock is read once so that every date and time parameter below describes the
            // same instant; separate reads could straddle midnight or a minute boundary.
            DateTime now = DateTime.Now;

            string vipCls = string.Empty;
            string day = string.Empty;
            string month = string.Empty;

            // Without a member, vipId, vipCls, day and month all stay empty strings, and those
            // empty strings are what the parameters carry.
            string vipId = "";
            if (vipMain != null)
            {
                vipId = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                // Birthdays equal to DateTime.MinValue or 1900-01-01 count as unset and leave day
                // and month empty. A Birthday string that Convert.ToDateTime cannot parse throws a
                // FormatException out of the method.
                if (!string.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    // For example, a birthday of 1990-03-07 gives day 03-07 and month 03, and the
                    // year is dropped.
                    day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            // The text returned by PublicFliter is spliced into the WHERE clause. B.EffectFlag='1'
            // sits in the ON clause rather than in WHERE, so a promotion with no effective entries
            // still returns one row with a null BrandId instead of vanishing. A promotion with
            // three effective entries returns three rows.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,B.BrandId
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                            LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                            WHERE A.PromotionModel='3' AND PromotionFun='10'	
	                                                        AND " + PublicFliter(vipCls) + @"	
	                                                         ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  ");
            // None of these names appears in the SQL text above, so they can only be bound through
            // placeholders inside the PublicFliter fragment. @BrandId holds a LIKE pattern built
            // from BranchId: 001 becomes %,001,%, which matches 001 as a whole element of a
            // comma-wrapped list such as ,000,001,002, but not 0012.
            SQLiteParameter[] pars = new SQLiteParameter[]
                      {
                         new SQLiteParameter("@BrandId" ,'%' + ","+BranchId+","+'%'),
                         new SQLiteParameter("@VipClsId",vipCls??"")   
                         ,new SQLiteParameter("@VipId",vipId??"")  
                         ,new SQLiteParameter("@BeginDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@EndDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@WeekDay",(int)now.DayOfWeek+"")
                         ,new SQLiteParameter("@BeginTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@EndTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@Day",now.Day.ToString())
                         ,new SQLiteParameter("@Birthday_Day",day)
                         ,new SQLiteParameter("@Birthday_Month",month)
                    };

            // The result goes straight to the caller, with the rows of all matching promotions
            // interleaved in the threshold-first order.
            tmp = SQLiteHelper.ExecuteDataTable_Base(sql, pars.ToArray());

            return tmp;
        }


        #region 商品分类优惠

        /// <summary>
        /// 商品分类满折扣   PromotionFun=11      满折扣：商品价格X折扣，则X折扣为优待后的价格 
        /// </summary>
        public DataTable CategoryFavorable(string BranchId, Vip vipMain)
        {

            // Follows the same steps as BrandFavorable for code 11. Only the SQL differs: it
            // returns B.ItemClsId for each effective entry.
            DataTable tmp = new DataTable();

            var query = from r in promotionWayDt.AsEnumerable()
                        where r["PromotionFun"].ToString() == "11"
                        select r;
            if (query.ToList().Count() == 0)
            {
                return tmp;
            }

            DateTime now = DateTime.Now;

            string vipCls = string.Empty;
            string day = string.Empty;
            string month = string.Empty;

            // vipMain.Id may be null even when vipMain is not, which is why @VipId is coalesced to
            // an empty string below.
            string vipId = "";
            if (vipMain != null)
            {
                vipId = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            // When two rules have the same ShresholdAmt, the one with the newest OperDate comes
            // first, and then the one with the highest Id.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,B.ItemClsId
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                           LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                           WHERE A.PromotionModel='3' AND PromotionFun='11'	
	                                                        AND " + PublicFliter(vipCls) + @"	
	                                                         ORDER BY A.ShresholdAmt desc, A.OperDate DESC  ,A.Id DESC  ");
            // Worked values: at 09:05 on a Tuesday the 3rd, BeginTime and EndTime are both 0905,
            // WeekDay is 2 because DayOfWeek counts Sunday as 0, and Day is 3 with no leading
            // zero. BeginDate and EndDate both hold today's yyyy-MM-dd.
            SQLiteParameter[] pars = new SQLiteParameter[]
                      {
                         new SQLiteParameter("@BrandId" ,'%' + ","+BranchId+","+'%'),
                         new SQLiteParameter("@VipClsId",vipCls??"")   
                         ,new SQLiteParameter("@VipId",vipId??"")  
                         ,new SQLiteParameter("@BeginDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@EndDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@WeekDay",(int)now.DayOfWeek+"")
                         ,new SQLiteParameter("@BeginTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@EndTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@Day",now.Day.ToString())
                         ,new SQLiteParameter("@Birthday_Day",day)
                         ,new SQLiteParameter("@Birthday_Month",month)
                    };

            // Rows with a null ItemClsId come from promotions that have no effective entries.
            tmp = SQLiteHelper.ExecuteDataTable_Base(sql, pars.ToArray());

            return tmp;
        }
        #endregion


        #region 订单优惠

        /// <summary>
        /// 订单满折扣   PromotionFun=9      满折扣：商品价格X折扣，则X折扣为优待后的价格 
        /// </summary>
        public DataTable AllFavorable(string BranchId, Vip vipMain, double money, double _money, bool isOld =true)
        {

            // This order-level lookup ends in LIMIT 1 on both paths, so the result has either zero
            // rows or exactly one.
            DataTable tmp = new DataTable();

            var query = from r in promotionWayDt.AsEnumerable()
                        where r["PromotionFun"].ToString() == "9"
                        select r;
            if (query.ToList().Count() == 0)
            {
                return tmp;
            }

            DateTime now = DateTime.Now;

            string vipCls = string.Empty;
            string day = string.Empty;
            string month = string.Empty;

            string vipId = "";
            if (vipMain != null)
            {
                vipId = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }
            string sql = "";

            // isOld selects whether the order amounts take part in choosing the rule.
            if (isOld)
            {
                // money and _money are written into the SQL text by string.Format, not bound as
                // parameters. A rule with PromotionAmtFlag 1 is tested against money, and a rule
                // with flag 0 against _money. Example: with money 120 and _money 80, a flag-1 rule
                // at 100 qualifies but a flag-0 rule at 100 does not, and among the qualifying
                // rules the highest threshold wins.
                sql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                          WHERE A.PromotionModel='3' AND PromotionFun='9'	
	                                                      AND " + PublicFliter(vipCls) + @"	
                                                          AND  ((ShresholdAmt<={0} AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<={1} AND PromotionAmtFlag='0' ))   
	                                                         ORDER BY  A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1 ", money, _money);
            }
            else
            {
                // With isOld false, money and _money are unused. The single row is the active rule
                // with the highest ShresholdAmt, whether or not the order reaches it, so the
                // caller must compare the amount itself.
                sql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                        WHERE A.PromotionModel='3' AND PromotionFun='9'	
	                                                        AND " + PublicFliter(vipCls) + @"	
	                                                         ORDER BY  A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1 ");
            
            
            }
           
            // These are the same eleven values as in the joined lookups. The branch id here feeds
            // only the LIKE pattern, since this query has no entry join.
            SQLiteParameter[] pars = new SQLiteParameter[]
                      {
                         new SQLiteParameter("@BrandId" ,'%' + ","+BranchId+","+'%'),
                         new SQLiteParameter("@VipClsId",vipCls??"")   
                         ,new SQLiteParameter("@VipId",vipId??"")  
                         ,new SQLiteParameter("@BeginDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@EndDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@WeekDay",(int)now.DayOfWeek+"")
                         ,new SQLiteParameter("@BeginTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@EndTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@Day",now.Day.ToString())
                         ,new SQLiteParameter("@Birthday_Day",day)
                         ,new SQLiteParameter("@Birthday_Month",month)
                    };
            // When no rule passes, the query still returns a table with columns but no rows. The
            // early return gives a table with neither, so Rows.Count alone cannot tell the two
            // cases apart.
            tmp = SQLiteHelper.ExecuteDataTable_Base(sql, pars.ToArray());
            return tmp;
        }
        #endregion

        #region 订单商品数满折扣

        /// <summary>
        /// 订单商品数满折扣   PromotionFun=42      满折扣：商品价格X折扣，则X折扣为优待后的价格 
        /// </summary>
        public DataTable ItemCountFavorable(string BranchId, Vip mainVip)
        {
            // Follows the BrandFavorable steps for code 42, but the member argument is named
            // mainVip here.
            DataTable tmp = new DataTable();

            var query = from r in promotionWayDt.AsEnumerable()
                        where r["PromotionFun"].ToString() == "42"
                        select r;
            if (query.ToList().Count() == 0)
            {
                return tmp;
            }

            DateTime now = DateTime.Now;

            string vipCls = string.Empty;
            string day = string.Empty;
            string month = string.Empty;

            string vipId = "";
            if (mainVip != null)
            {
                vipId = mainVip.Id;
                vipCls = mainVip.VipClsMode != null ? mainVip.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    day = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }


            // Each effective entry contributes its ItemId and Barcode, so one promotion appears
            // once per listed item. A promotion with no effective entries appears once, with both
            // values null.
            string sql = string.Format(@"SELECT  A.Id
                                                       ,MultiplicateFlag
                                                       ,A.PromotionAmtFlag
                                                       ,A.ShresholdAmt
                                                       ,A.ProfitAmt
                                                       ,B.ItemId
                                                       ,B.Barcode,
                                                       A.LimitedTimes
                                                       FROM Promotion A
                                                          LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                          WHERE A.PromotionModel='3' AND PromotionFun='42'	
	                                                        AND " + PublicFliter(vipCls) + @"	
	                                                         ORDER BY  A.ShresholdAmt desc, A.OperDate DESC ,A.Id DESC ");
            // The parameter set is unchanged, so PublicFliter sees the same member, branch and
            // time values as in the other lookups.
            SQLiteParameter[] pars = new SQLiteParameter[]
                      {
                         new SQLiteParameter("@BrandId" ,'%' + ","+BranchId+","+'%'),
                         new SQLiteParameter("@VipClsId",vipCls??"")   
                         ,new SQLiteParameter("@VipId",vipId??"")  
                         ,new SQLiteParameter("@BeginDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@EndDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@WeekDay",(int)now.DayOfWeek+"")
                         ,new SQLiteParameter("@BeginTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@EndTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@Day",now.Day.ToString())
                         ,new SQLiteParameter("@Birthday_Day",day)
                         ,new SQLiteParameter("@Birthday_Month",month)
                    };

            // The caller must group rows by Id to rebuild each promotion's item list.
            tmp = SQLiteHelper.ExecuteDataTable_Base(sql, pars.ToArray());

            return tmp;
        }
        #endregion

        #region 品牌满数量折扣

        /// <summary>
        /// 品牌满数量折扣   PromotionFun=40      品牌满数量折扣：商品价格X折扣，则X折扣为优待后的价格 
        /// </summary>
        public DataTable BrandCountFavorable(string BranchId, Vip vipMain)
        {

            // Identical to BrandFavorable except for code 40. How ShresholdAmt is measured against
            // a purchase is left to the caller.
            DataTable tmp = new DataTable();

            var query = from r in promotionWayDt.AsEnumerable()
                        where r["PromotionFun"].ToString() == "40"
                        select r;
            if (query.ToList().Count() == 0)
            {
                return tmp;
            }

            DateTime now = DateTime.Now;

            string vipCls = string.Empty;
            string day = string.Empty;
            string month = string.Empty;

            string vipId = "";
            if (vipMain != null)
            {
                vipId = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            // Returns B.BrandId per effective entry, and null for a promotion without effective
            // entries.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,B.BrandId
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                        LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                        WHERE A.PromotionModel='3' AND PromotionFun='40'	
	                                                        AND " + PublicFliter(vipCls) + @"	
	                                                         ORDER BY A.ShresholdAmt DESC, A.OperDate DESC  ,A.Id DESC  ");
            // @Birthday_Day and @Birthday_Month are empty strings unless the member has a parsed,
            // non-placeholder birthday.
            SQLiteParameter[] pars = new SQLiteParameter[]
                      {
                         new SQLiteParameter("@BrandId" ,'%' + ","+BranchId+","+'%'),
                         new SQLiteParameter("@VipClsId",vipCls??"")   
                         ,new SQLiteParameter("@VipId",vipId??"")  
                         ,new SQLiteParameter("@BeginDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@EndDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@WeekDay",(int)now.DayOfWeek+"")
                         ,new SQLiteParameter("@BeginTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@EndTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@Day",now.Day.ToString())
                         ,new SQLiteParameter("@Birthday_Day",day)
                         ,new SQLiteParameter("@Birthday_Month",month)
                    };

            // Rows come back threshold-first, the same as the other joined lookups.
            tmp = SQLiteHelper.ExecuteDataTable_Base(sql, pars.ToArray());

            return tmp;
        }
        #endregion

        #region 商品分类满数量折扣

        /// <summary>
        /// 商品分类满数量折扣   PromotionFun=41      满折扣：商品价格X折扣，则X折扣为优待后的价格 
        /// </summary>
        public DataTable ClsCountFavorable(string BranchId, Vip vipMain)
        {

            // Follows the same steps as CategoryFavorable, for code 41.
            DataTable tmp = new DataTable();

            var query = from r in promotionWayDt.AsEnumerable()
                        where r["PromotionFun"].ToString() == "41"
                        select r;
            if (query.ToList().Count() == 0)
            {
                return tmp;
            }

            DateTime now = DateTime.Now;

            string vipCls = string.Empty;
            string day = string.Empty;
            string month = string.Empty;

            string vipId = "";
            if (vipMain != null)
            {
                vipId = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            // The LimitedTimes column is left unqualified here, while the other queries write
            // A.LimitedTimes.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                       ,B.ItemClsId
                                                       ,LimitedTimes
                                                        FROM Promotion A
                                                        LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                        WHERE A.PromotionModel='3' AND PromotionFun='41'	
	                                                         AND " + PublicFliter(vipCls) + @"	
	                                                         ORDER BY A.ShresholdAmt desc, A.OperDate DESC  ,A.Id DESC  ");
            // Even when the member class is empty, @VipClsId is still bound, as an empty string.
            SQLiteParameter[] pars = new SQLiteParameter[]
                      {
                         new SQLiteParameter("@BrandId" ,'%' + ","+BranchId+","+'%'),
                         new SQLiteParameter("@VipClsId",vipCls??"")   
                         ,new SQLiteParameter("@VipId",vipId??"")  
                         ,new SQLiteParameter("@BeginDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@EndDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@WeekDay",(int)now.DayOfWeek+"")
                         ,new SQLiteParameter("@BeginTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@EndTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@Day",now.Day.ToString())
                         ,new SQLiteParameter("@Birthday_Day",day)
                         ,new SQLiteParameter("@Birthday_Month",month)
                    };

            // One row per effective category entry, with null ItemClsId rows for promotions that
            // have no entries.
            tmp = SQLiteHelper.ExecuteDataTable_Base(sql, pars.ToArray());

            return tmp;
        }
        #endregion

        #region 订单满数量优惠

        /// <summary>
        /// 订单商品数满折扣   PromotionFun=39      满折扣：商品价格X折扣，则X折扣为优待后的价格 
        /// </summary>
        public DataTable AllCountFavorable(string BranchId, Vip vipMain, double money, double _money, bool isOld = true)
        {

            // Mirrors AllFavorable for code 39, including both isOld paths and LIMIT 1.
            DataTable tmp = new DataTable();

            var query = from r in promotionWayDt.AsEnumerable()
                        where r["PromotionFun"].ToString() == "39"
                        select r;
            if (query.ToList().Count() == 0)
            {
                return tmp;
            }

            DateTime now = DateTime.Now;

            string vipCls = string.Empty;
            string day = string.Empty;
            string month = string.Empty;

            string vipId = "";
            if (vipMain != null)
            {
                vipId = vipMain.Id;
                vipCls = vipMain.VipClsMode != null ? vipMain.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(vipMain.Birthday) && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(vipMain.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    day = Convert.ToDateTime(vipMain.Birthday).ToString("MM-dd");
                    month = Convert.ToDateTime(vipMain.Birthday).ToString("MM");
                }
            }

            string sql = "";
            // As in AllFavorable, isOld decides whether money and _money filter the rules inside
            // SQL.
            if (isOld)
            {
                // PromotionAmtFlag decides which figure each rule's ShresholdAmt is compared with:
                // 1 pairs it with money, and 0 with _money. Both values are formatted into the
                // statement text.
                sql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                        WHERE A.PromotionModel='3' AND PromotionFun='39'	
	                                                        AND " + PublicFliter(vipCls) + @"	
                                                            AND  ((ShresholdAmt<={0} AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<={1} AND PromotionAmtFlag='0' ))   
	                                                         ORDER BY  A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1 ", money, _money);
            }
            else
            {
                // This path has no threshold filter, so the top rule is returned even when the
                // order falls short of its ShresholdAmt.
                sql = string.Format(@"SELECT  A.Id
                                                        ,A.MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.ProfitAmt
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                        WHERE A.PromotionModel='3' AND PromotionFun='39'	
	                                                        AND " + PublicFliter(vipCls) + @"	
	                                                         ORDER BY  A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1 ");
            }
            // The same eleven parameters are bound here.
            SQLiteParameter[] pars = new SQLiteParameter[]
                      {
                         new SQLiteParameter("@BrandId" ,'%' + ","+BranchId+","+'%'),
                         new SQLiteParameter("@VipClsId",vipCls??"")   
                         ,new SQLiteParameter("@VipId",vipId??"")  
                         ,new SQLiteParameter("@BeginDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@EndDate",now.ToString("yyyy-MM-dd"))
                         ,new SQLiteParameter("@WeekDay",(int)now.DayOfWeek+"")
                         ,new SQLiteParameter("@BeginTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@EndTime",now.ToString("HHmm"))
                         ,new SQLiteParameter("@Day",now.Day.ToString())
                         ,new SQLiteParameter("@Birthday_Day",day)
                         ,new SQLiteParameter("@Birthday_Month",month)
                    };

            // The result holds zero or one row, with the columns A.Id, MultiplicateFlag,
            // PromotionAmtFlag, ShresholdAmt, ProfitAmt and LimitedTimes.
            tmp = SQLiteHelper.ExecuteDataTable_Base(sql, pars.ToArray());

            return tmp;
        }
        #endregion
    }
}
