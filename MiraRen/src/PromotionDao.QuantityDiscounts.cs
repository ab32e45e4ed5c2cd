/*
 * Reads the promotion rules of one kind at a time from the local SQLite Promotion table, for one
 * branch and an optional member. There is one public method per kind, and each queries its own
 * PromotionFun code. Every method first checks the shared promotionWayDt table for a row with its
 * code, and if there is none it returns before touching the database. Otherwise it reads the clock
 * once and derives the member id, member class id and birthday strings. It then splices the text
 * returned by PublicFliter into its SELECT, binds the same eleven named parameters and runs the
 * query through ExecuteDataTable_Base. The results come back as raw DataTables sorted so that the
 * largest ShresholdAmt comes first.
 */
using System;
using System.Collections.Generic;
using JalnoVo;
using System.Data;
using System.Data.SQLite;
using System.Linq;
namespace MiraRen
{
    /// <summary>
    /// 活动数据库操作    
    /// </summary>
    public partial class PromotionDao : SQLiteHelper
    {
        #region 方案二

        /// <summary>
        /// 满减下极限价
        /// </summary>
        /// <returns></returns>
        public DataTable ClsFullDiscount(string BranchId, Vip mainVip)
        {
            // When no PromotionFun 29 rule is loaded, this empty table with no columns is what
            // gets returned, so this method never returns null, unlike the count-based methods
            // further down.
            DataTable FavorableDt = new DataTable();
            // promotionWayDt is class-level state shared by every method here. It works as a cheap
            // pre-check, so the SQLite query only runs when at least one loaded promotion way has
            // this code. The comparison goes through ToString, so the column value must print as
            // exactly 29.
            List<DataRow> dr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "29").ToList();
            string VipClsId = string.Empty;
           
            if (dr.Count() == 0)
            {
                return FavorableDt;
            }
            // The clock is read once so that every date, weekday, time and day parameter describes
            // the same instant. Separate reads could straddle midnight or a minute boundary and
            // bind inconsistent values.
            DateTime date = System.DateTime.Now;
            string BirthdayDay = string.Empty;//生日-天
            string BirthdayMonth = string.Empty;//生日-月
            
            string vipId = "";
            if (mainVip != null)//会员不为空的时候，有换购商品要考虑生日问题
            {
                vipId = mainVip.Id;
                // Here a member without a class still supplies vipId, and only VipClsId stays
                // empty. The count-based methods below instead skip the member entirely when
                // VipClsMode is null.
                VipClsId = mainVip.VipClsMode != null ? mainVip.VipClsMode.Id : string.Empty;
                // Birthdays equal to DateTime.MinValue or to the other fixed value compared here
                // count as no birthday and leave both birthday parameters empty. A non-empty
                // string that Convert.ToDateTime cannot parse throws a FormatException, which
                // leaves this method unhandled.
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    // Only month and day are kept, so the year never takes part. For example, a
                    // birthday on the 7th of March gives 03-07 here and 03 for the month.
                    BirthdayDay = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthdayMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
               
            }

            #region 满减下极限价
            // None of the bound parameters appear in the literal SQL, so only the text that
            // PublicFliter returns for {0} can refer to them. That text must stay in step with the
            // parameter names below. The LEFT JOIN keeps a rule with no effective entries as one
            // row with a null ItemClsId, and a rule with three entries returns three rows.
            string CommandText = string.Format(
@"SELECT  A.Id,a.ShresholdAmt,
                                                        a.Discount,
                                                        a.FoldedFlag,
                                                        b.ItemClsId,
                                                        A.VipDiscountFlag,
                                                        A.LimitedTimes
                                                        FROM Promotion A
                                                            LEFT JOIN PromotionEntry B ON A.Id=B.SheetId AND B.EffectFlag='1'
                                                            WHERE A.PromotionModel='1' AND PromotionFun='29'
	                                                        AND {0}	
	                                                         ORDER BY   A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC ", PublicFliter(VipClsId));
            // Every rule's rows share the same ShresholdAmt, OperDate and Id. Because the ORDER BY
            // ends on Id DESC, the rows of one rule always sit next to each other in the result.
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            // The branch id is shaped as a LIKE pattern with commas on both sides. For example,
            // BranchId 003 becomes %,003,%.
            paras.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            // VipClsId is never null at this point, but the coalescing keeps the parameter value a
            // string even if that changes.
            paras.Add(new SQLiteParameter("@VipClsId", VipClsId ?? ""));
            // A member whose Id is null binds an empty string here, the same value used when there
            // is no member at all.
            paras.Add(new SQLiteParameter("@VipId", vipId ?? ""));
            // Both date parameters receive today's date in zero-padded yyyy-MM-dd form, so text
            // comparison orders them chronologically.
            paras.Add(new SQLiteParameter("@BeginDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@EndDate", date.ToString("yyyy-MM-dd")));
            // DayOfWeek counts Sunday as 0 through Saturday as 6, so a Wednesday binds 3.
            paras.Add(new SQLiteParameter("@WeekDay", ((int)date.DayOfWeek).ToString("d")));
            // Both time parameters get the same 24-hour HHmm value with no separator. For example,
            // 14:05 binds 1405.
            paras.Add(new SQLiteParameter("@BeginTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@EndTime", date.ToString("HHmm")));
            // Day of month is not zero-padded, so the 5th binds 5, unlike the padded birthday day.
            paras.Add(new SQLiteParameter("@Day", date.Day.ToString()));
            // Empty unless the member has a usable birthday. The empty value is still bound, so
            // the parameter always exists for the filter.
            paras.Add(new SQLiteParameter("@Birthday_Day", BirthdayDay));
            paras.Add(new SQLiteParameter("@Birthday_Month", BirthdayMonth));
            // The query result replaces the empty table created above. It may itself have no rows
            // when the filter rejects every code-29 rule.
            FavorableDt = ExecuteDataTable_Base(CommandText, paras.ToArray());
            #endregion
            return FavorableDt;
        }
        #endregion
        #region 整单折扣

        /// <summary>
        /// 整单折扣
        /// </summary>
        /// <returns></returns>
        public DataTable AllDiscount(string BranchId, Vip mainVip)
        {
            // An empty table rather than null is returned when no PromotionFun 25 rule is loaded,
            // the same as in ClsFullDiscount.
            DataTable FavorableDt = new DataTable();
            // Only the presence of at least one matching row matters; the list contents are not
            // used afterwards.
            List<DataRow> dr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "25").ToList();
            string VipClsId = string.Empty;
            if (dr.Count() == 0)
            {
                return FavorableDt;
            }
            DateTime date = System.DateTime.Now;
            string BirthdayDay = string.Empty;//生日-天
            string BirthdayMonth = string.Empty;//生日-月

            string vipId = "";
            // As in ClsFullDiscount, a member with no class still binds its id while VipClsId
            // stays empty.
            if (mainVip != null)//会员不为空的时候，有换购商品要考虑生日问题
            {
                vipId = mainVip.Id;
                VipClsId = mainVip.VipClsMode != null ? mainVip.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    BirthdayDay = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthdayMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            #region 整单折扣
            // There is no PromotionEntry join, so each rule yields exactly one row. LIMIT 1 keeps
            // only the rule that sorts first: the largest ShresholdAmt, then the latest OperDate,
            // then the largest Id. ShresholdAmt is used for ordering but is not selected.
            // LimitedTimes comes back under the alias HasLimitedTimes, so code reading this table
            // must use that column name.
            string CommandText = string.Format(
@"SELECT  A.Id
                                                        ,A.FoldedFlag
                                                        ,A.Discount
                                                        ,A.VipDiscountFlag
                                                        ,A.LimitedTimes as HasLimitedTimes
                                                        FROM Promotion A
                                                            WHERE A.PromotionModel='1' AND PromotionFun='25'	
	                                                        AND {0}	
	                                                         ORDER BY   A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1  ", PublicFliter(VipClsId));
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            paras.Add(new SQLiteParameter("@VipClsId", VipClsId ?? ""));
            paras.Add(new SQLiteParameter("@VipId", vipId ?? ""));
            paras.Add(new SQLiteParameter("@BeginDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@EndDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@WeekDay", ((int)date.DayOfWeek).ToString("d")));
            paras.Add(new SQLiteParameter("@BeginTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@EndTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@Day", date.Day.ToString()));
            paras.Add(new SQLiteParameter("@Birthday_Day", BirthdayDay));
            paras.Add(new SQLiteParameter("@Birthday_Month", BirthdayMonth));
            // With LIMIT 1 the table holds zero or one row. It holds zero when the filter rejects
            // every code-25 rule, even though promotionWayDt had one.
            FavorableDt = ExecuteDataTable_Base(CommandText, paras.ToArray());
            #endregion
            return FavorableDt;
        }
        #endregion

        #region 商品满几件换购

        /// <summary>
        /// 商品满几件换购
        /// </summary>
        /// <returns></returns>
        public DataTable ItemFullCountDiscount(string BranchId, Vip mainVip)
        {
            // Starts as null, so the caller receives null rather than an empty table when no
            // PromotionFun 24 rule exists.
            DataTable FavorableDt = null;
            //满足不分VIP和全员
            DataRow dr = promotionWayDt.AsEnumerable().FirstOrDefault(x => x["PromotionFun"].ToString() == "24");
            string VipClsId = string.Empty;
            // FirstOrDefault only tests whether such a row exists; the row itself is not used
            // further.
            if (dr == null)
            {
                return FavorableDt;
            }
            DateTime date = System.DateTime.Now;
            string BirthdayDay = string.Empty;//生日-天
            string BirthdayMonth = string.Empty;//生日-月

            string vipId = "";
            // The member counts only when it has a class. A member whose VipClsMode is null leaves
            // vipId, VipClsId and both birthday values empty, so the query runs exactly as it
            // would for a null mainVip.
            if (mainVip != null && mainVip.VipClsMode != null)//会员不为空的时候，有换购商品要考虑生日问题
            {
                vipId = mainVip.Id;
                VipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    BirthdayDay = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthdayMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            #region 商品满几件换购

            // Only entries with EffectFlag '1' are joined. Each entry row carries ItemId and Barcode
            // for matching cart lines.
            string CommandText = string.Format(
@"SELECT a.Id,
                                                   a.ShresholdAmt,
                                                   a.Discount,
                                                   a.FoldedFlag,
                                                   b.ItemId,
                                                   b.Barcode,
                                                   A.VipDiscountFlag,
                                                   A.LimitedTimes
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
	                                         WHERE A.PromotionModel='1' AND PromotionFun='24'	
                                                   AND {0}	
	                                      ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC ", PublicFliter(VipClsId));
            // The eleven shared parameters are bound just as in the other methods, whether or not
            // the filter text uses each of them.
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            paras.Add(new SQLiteParameter("@VipClsId", VipClsId ?? ""));
            paras.Add(new SQLiteParameter("@VipId", vipId ?? ""));
            paras.Add(new SQLiteParameter("@BeginDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@EndDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@WeekDay", ((int)date.DayOfWeek).ToString("d")));
            paras.Add(new SQLiteParameter("@BeginTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@EndTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@Day", date.Day.ToString()));
            paras.Add(new SQLiteParameter("@Birthday_Day", BirthdayDay));
            paras.Add(new SQLiteParameter("@Birthday_Month", BirthdayMonth));
            // A rule with several effective entries produces one adjacent row per ItemId and
            // Barcode pair, all with the same Id, ShresholdAmt and Discount. Rebuilding a single
            // rule therefore means grouping the rows by Id.
            FavorableDt = ExecuteDataTable_Base(CommandText, paras.ToArray());
            #endregion

            // Null when promotionWayDt had no code-24 row. Otherwise a table that can still be
            // empty when the filter excludes every rule.
            return FavorableDt;
        }
        #endregion

        #region 品牌满几件折扣

        /// <summary>
        /// 品牌满几件折扣 
        /// </summary>
        /// <returns></returns>
        public DataTable BrandFullCounDiscount(string BranchId, Vip mainVip)
        {
            // Null on a missing PromotionFun 27 rule, as in the other count-based methods.
            DataTable FavorableDt = null;
            // Materialised only to count matches; Count on the list just reads its size.
            List<DataRow> dr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "27").ToList();
            string VipClsId = string.Empty;
            
            if (dr.Count() == 0)
            {
                return FavorableDt;
            }
            DateTime date = System.DateTime.Now;
            string BirthdayDay = string.Empty;//生日-天
            string BirthdayMonth = string.Empty;//生日-月

            string vipId = "";
            // A member without a class is ignored here as well, including its birthday.
            if (mainVip != null && mainVip.VipClsMode != null)//会员不为空的时候，有换购商品要考虑生日问题
            {
                vipId = mainVip.Id;
                VipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    BirthdayDay = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthdayMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            #region 品牌满几件有折扣

            // Entry rows supply BrandId, so each effective brand of a rule becomes its own row. A
            // rule whose entries are all non-effective still comes back once, with BrandId null,
            // because of the LEFT JOIN. The @BrandId parameter bound below has nothing to do with
            // this column, because it holds the branch pattern.
            string CommandText = string.Format(
@"SELECT a.Id,
                                                   a.ShresholdAmt,
                                                   a.Discount,
                                                   a.FoldedFlag,
                                                   b.BrandId,
                                                   A.VipDiscountFlag,
                                                   A.LimitedTimes
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
	                                         WHERE A.PromotionModel='1' AND PromotionFun='27'	
                                                   AND {0}	
	                                      ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC ", PublicFliter(VipClsId));
            // The parameters are the same eleven as elsewhere. @BrandId in particular is filled
            // from BranchId, not from any brand.
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            paras.Add(new SQLiteParameter("@VipClsId", VipClsId ?? ""));
            paras.Add(new SQLiteParameter("@VipId", vipId ?? ""));
            paras.Add(new SQLiteParameter("@BeginDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@EndDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@WeekDay", ((int)date.DayOfWeek).ToString("d")));
            paras.Add(new SQLiteParameter("@BeginTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@EndTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@Day", date.Day.ToString()));
            paras.Add(new SQLiteParameter("@Birthday_Day", BirthdayDay));
            paras.Add(new SQLiteParameter("@Birthday_Month", BirthdayMonth));
            // For example, two rules with thresholds 5 and 3, covering two and one brands, return
            // three rows. The two rows of the threshold-5 rule come first.
            FavorableDt = ExecuteDataTable_Base(CommandText, paras.ToArray());
            #endregion
            // Null, empty or one or more rows per rule, depending on the pre-check and the filter.
            return FavorableDt;
        }
        #endregion

        #region 分类满几件折扣

        /// <summary>
        /// 分类满几件折
        /// </summary>
        /// <returns></returns>
        public DataTable ClsFullCounDiscount(string BranchId, Vip mainVip)
        {
            // Null when no PromotionFun 23 rule is loaded, the same as the brand and item count
            // methods.
            DataTable FavorableDt = null;
            // The pre-check uses code 23, which must match the PromotionFun literal in the SQL
            // below, or the query would run for the wrong kind.
            List<DataRow> dr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "23").ToList();
            string VipClsId = string.Empty;
            if (dr.Count() == 0)
            {
                return FavorableDt;
            }
            DateTime date = System.DateTime.Now;
            string BirthdayDay = string.Empty;//生日-天
            string BirthdayMonth = string.Empty;//生日-月

            string vipId = "";
            // A member without a class contributes nothing, not even its id.
            if (mainVip != null && mainVip.VipClsMode != null)//会员不为空的时候，有换购商品要考虑生日问题
            {
                vipId = mainVip.Id;
                VipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    BirthdayDay = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthdayMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            #region 分类满几件有折扣

            // Same shape as the brand query, but the entries supply ItemClsId. It selects the same
            // columns as ClsFullDiscount and differs from it in code, in returning null, and in
            // ignoring a member without a class. A rule covering two classes returns two rows with
            // equal Id, ShresholdAmt and Discount.
            string CommandText = string.Format(
@"SELECT a.Id,
                                                   a.ShresholdAmt,
                                                   a.Discount,
                                                   a.FoldedFlag,
                                                   b.ItemClsId,
                                                   A.VipDiscountFlag,
                                                   A.LimitedTimes
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
	                                         WHERE A.PromotionModel='1' AND PromotionFun='23'	
                                                   AND {0}	
	                                      ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC ", PublicFliter(VipClsId));
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            paras.Add(new SQLiteParameter("@VipClsId", VipClsId ?? ""));
            paras.Add(new SQLiteParameter("@VipId", vipId ?? ""));
            paras.Add(new SQLiteParameter("@BeginDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@EndDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@WeekDay", ((int)date.DayOfWeek).ToString("d")));
            paras.Add(new SQLiteParameter("@BeginTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@EndTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@Day", date.Day.ToString()));
            paras.Add(new SQLiteParameter("@Birthday_Day", BirthdayDay));
            paras.Add(new SQLiteParameter("@Birthday_Month", BirthdayMonth));
            // The rows of each rule are adjacent in the result, because all three sort keys are
            // shared within a rule.
            FavorableDt = ExecuteDataTable_Base(CommandText, paras.ToArray());
            #endregion

            // Null, or the joined rows ordered by descending ShresholdAmt.
            return FavorableDt;
        }
        #endregion

        #region 门店满几件折扣

        /// <summary>
        /// 门店满几件折扣
        /// </summary>
        /// <returns></returns>
        public DataTable AllFullCounDiscount(string BranchId, Vip mainVip, double money, double _money, bool isOld = true)
        {
            // money and _money are read only when isOld is true. They are compared with
            // ShresholdAmt for rules whose PromotionAmtFlag is 1 and 0 respectively.
            DataTable FavorableDt = null;
            // Code 26 in the pre-check must match the PromotionFun literal in both SQL variants
            // below.
            List<DataRow> dr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "26").ToList();
            string VipClsId = string.Empty;
            
            if (dr.Count() == 0)
            {
                return FavorableDt;
            }
            DateTime date = System.DateTime.Now;
            string BirthdayDay = string.Empty;//生日-天
            string BirthdayMonth = string.Empty;//生日-月

            string vipId = "";
            // As in the other count-based methods, a member lacking a class is treated as no
            // member.
            if (mainVip != null && mainVip.VipClsMode != null)//会员不为空的时候，有换购商品要考虑生日问题
            {
                vipId = mainVip.Id;
                VipClsId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    BirthdayDay = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthdayMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            string CommandText = "";
            // isOld decides whether the threshold test happens in SQL. When it is true, only rules
            // whose ShresholdAmt has been reached can be returned. When it is false, the
            // top-sorted rule is returned whatever its threshold.
            if (isOld)
            {
                #region 门店满几件有折扣

                // Each rule is tested against the money value that matches its flag, and LIMIT 1
                // then keeps the largest qualifying threshold. With money 120 and _money 80, a
                // flag-1 rule at 100 qualifies, a flag-0 rule at 100 does not, and a flag-0 rule
                // at 50 does. The flag-1 rule at 100 is returned.
                CommandText = string.Format(
@"SELECT a.Id,
                                                   a.ShresholdAmt,
                                                   a.Discount,
                                                   a.PromotionAmtFlag,
                                                   a.FoldedFlag,
                                                   A.VipDiscountFlag,
                                                   A.LimitedTimes
                                              FROM Promotion A
	                                         WHERE A.PromotionModel='1' AND PromotionFun='26'	
                                                   AND {0}	
                                                   AND  ((ShresholdAmt<=@Money AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<=@Money2 AND PromotionAmtFlag='0' )) 
	                                          ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC LIMIT 1 ", PublicFliter(VipClsId));
            }
            else
            {
                // Without the money test, this variant returns the rule with the largest
                // ShresholdAmt regardless of money and _money. money and _money are therefore
                // unused on this path.
                CommandText = string.Format(
@"SELECT a.Id,
                                                   a.ShresholdAmt,
                                                   a.Discount,
                                                   a.PromotionAmtFlag,
                                                   a.FoldedFlag,
                                                   A.VipDiscountFlag,
                                                   A.LimitedTimes
                                              FROM Promotion A
	                                         WHERE A.PromotionModel='1' AND PromotionFun='26'	
                                                   AND {0}	
	                                          ORDER BY A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC LIMIT 1 ", PublicFliter(VipClsId));
            }
            #endregion
            // The eleven shared parameters are bound for both SQL variants.
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            paras.Add(new SQLiteParameter("@VipClsId", VipClsId ?? ""));
            paras.Add(new SQLiteParameter("@VipId", vipId ?? ""));
            paras.Add(new SQLiteParameter("@BeginDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@EndDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@WeekDay", ((int)date.DayOfWeek).ToString("d")));
            paras.Add(new SQLiteParameter("@BeginTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@EndTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@Day", date.Day.ToString()));
            paras.Add(new SQLiteParameter("@Birthday_Day", BirthdayDay));
            paras.Add(new SQLiteParameter("@Birthday_Month", BirthdayMonth)); 
            // The two money parameters are added only for the isOld variant, which is the only SQL
            // text here that refers to @Money and @Money2.
            if (isOld)
            {
                // money pairs with PromotionAmtFlag 1 and _money with PromotionAmtFlag 0, so
                // swapping the arguments swaps which rules qualify.
                paras.Add(new SQLiteParameter("@Money", money));
                paras.Add(new SQLiteParameter("@Money2", _money));
            }
            // Both variants end in LIMIT 1, so the table has at most one row.
            FavorableDt = ExecuteDataTable_Base(CommandText, paras.ToArray());
            
            // Null when promotionWayDt had no code-26 row, or a table of zero or one row.
            return FavorableDt;
        
        }
        #endregion

        #region 指定商品满送

        /// <summary>
        /// 正常满送
        /// </summary>
        /// <returns></returns>
        public DataTable DestineItemFavorable(string BranchId, Vip mainVip)
        {
            // An empty table, not null, is returned when no PromotionFun 12 rule is loaded.
            DataTable FavorableDt = new DataTable();
            // Unlike the other methods, this pre-check is paired with PromotionModel 3 in the SQL.
            List<DataRow> dr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "12").ToList();
            string VipClsId = string.Empty;
            if (dr.Count() == 0)
            {
                return FavorableDt;
            }
            DateTime date = System.DateTime.Now;
            string BirthdayDay = string.Empty;//生日-天
            string BirthdayMonth = string.Empty;//生日-月

            string vipId = "";
            // A member without a class still binds its id here, the same as in ClsFullDiscount and
            // AllDiscount.
            if (mainVip != null)//会员不为空的时候，有换购商品要考虑生日问题
            {
                vipId = mainVip.Id;
                VipClsId = mainVip.VipClsMode != null ? mainVip.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    BirthdayDay = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthdayMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            #region 商品满送
            // This query requires PromotionModel 3 and reads ProfitAmt, PromotionAmtFlag and
            // MultiplicateFlag instead of Discount, FoldedFlag and VipDiscountFlag.
            // MultiplicateFlag has no table prefix, so a column of the same name added to
            // PromotionEntry would make SQLite reject the query as ambiguous. Each effective entry
            // again adds one row per ItemId and Barcode.
            string CommandText = string.Format(
@"SELECT  A.Id
                                                        ,MultiplicateFlag
                                                        ,A.PromotionAmtFlag
                                                       ,A.ShresholdAmt
                                                       ,A.ProfitAmt
                                                       ,B.ItemId
                                                       ,B.Barcode
                                                       ,A.LimitedTimes
                                                       FROM Promotion A
                                                       LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                       WHERE A.PromotionModel='3' AND PromotionFun='12'	
	                                                        AND {0}	
	                                                         ORDER BY  A.ShresholdAmt desc, A.OperDate DESC ,A.Id DESC ", PublicFliter(VipClsId));
            // The same eleven parameters are bound here, with no money values.
            List<SQLiteParameter> paras = new List<SQLiteParameter>();
            paras.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            paras.Add(new SQLiteParameter("@VipClsId", VipClsId ?? ""));
            paras.Add(new SQLiteParameter("@VipId", vipId ?? ""));
            paras.Add(new SQLiteParameter("@BeginDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@EndDate", date.ToString("yyyy-MM-dd")));
            paras.Add(new SQLiteParameter("@WeekDay", ((int)date.DayOfWeek).ToString("d")));
            paras.Add(new SQLiteParameter("@BeginTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@EndTime", date.ToString("HHmm")));
            paras.Add(new SQLiteParameter("@Day", date.Day.ToString()));
            paras.Add(new SQLiteParameter("@Birthday_Day", BirthdayDay));
            paras.Add(new SQLiteParameter("@Birthday_Month", BirthdayMonth));
            // The rows of each rule are adjacent, with the largest ShresholdAmt first, then the
            // newest OperDate.
            FavorableDt = ExecuteDataTable_Base(CommandText, paras.ToArray());
            #endregion
            // An empty table or the joined rows; this method never returns null.
            return FavorableDt;
        }
        #endregion
    }
}
