/*
 * Looks up the promotions that apply right now in a local SQLite store: single-item price or
 * buy-and-gift offers, multi-item specials, linked offers, spend-threshold reductions at order,
 * item and brand level, and the outside gift list of one promotion. Every lookup except
 * OutSideItems first checks the shared promotionWayDt table for a row with its PromotionFun code,
 * and returns an empty result without touching the database when there is none. Otherwise it binds
 * the same set of date, weekday, time, branch and member parameters, splices the SQL fragment
 * returned by PublicFliter into the WHERE clause, and runs the query through
 * SQLiteHelper.ExecuteDataTable_Base. Only GetItemPS goes further, turning its single row into a
 * price and quantity through ref parameters; the other methods return raw DataTables for the
 * caller to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using JalnoVo;
using MiraRen;
using Quanerel.Core;

namespace MiraRen
{
    /// <summary>
    /// 促销
    /// </summary>
    public partial class PromotionDao : SQLiteHelper
    {
        #region 单品促销
        /// <summary>
        /// 单品促销[优惠金额最高]
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="itemObj"></param>
        /// <param name="itemSellPrice"></param>
        /// <param name="Ps_Count"></param>
        /// <param name="Ps_Price"></param>
        /// <param name="VipDayLimitNum"></param>
        /// <param name="VipMonthLimitNum"></param>
        /// <param name="OverAlllimitQty"></param>
        /// <param name="PromotionIntegralFlag"></param>
        /// <param name="PromotionIntegralSet"></param>
        /// <param name="IsCSPromotion">该场促销是否异场促销</param>
        /// <returns></returns>
        public string GetItemPS(string BranchId, Vip mainVip, Item itemObj, double itemSellPrice, ref double Ps_Count, ref double Ps_Price, ref double VipDayLimitNum, ref double VipMonthLimitNum, ref double OverAlllimitQty, ref string PromotionIntegralFlag, ref double PromotionIntegralSet, ref bool IsCSPromotion, ref double VipStageQty,ref double vipLimitedTimes)
        {
            // Stays empty when the pre-check fails or no promotion row matches, and is returned
            // unchanged in those cases; none of the ref parameters is written then.
            string ps_Sheetid = string.Empty;
            // PromotionFun 1 covers the single-item price offer and 6 the buy-and-gift offer; both
            // are fetched by the one query below, so either code in promotionWayDt is enough to go
            // on.
            List<DataRow> promotionWayDr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "1" || a["PromotionFun"].ToString() == "6").ToList();//单品促销1或者6买赠促销
            // Exits before any SQL runs, so a store with neither kind configured costs only this
            // in-memory filter.
            if (promotionWayDr.Count() == 0) return ps_Sheetid;
            // One timestamp feeds every date and time parameter, so the date, weekday and HHmm
            // values all describe the same moment even if the clock moves on during the method.
            DateTime dtime = DateTime.Now;

            string vipId = string.Empty;
            string vipBirthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            string vipClassName = "";
            // Both the member and its class mode are needed here; with either one missing, all
            // member parameters stay empty strings and only promotions whose filter accepts no
            // member can match.
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                // vipClassName takes the member's own Id (bound as @VipId) and vipId takes the
                // class mode's Id (bound as @VipClsId and passed to PublicFliter).
                vipClassName = mainVip.Id;
                vipId = mainVip.VipClsMode.Id;
                // A birthday that is empty, DateTime.MinValue or 1900-01-01 leaves both birthday
                // parameters empty; Convert.ToDateTime throws on text it cannot parse, so Birthday
                // must be empty or a readable date.
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    // Only month and day are kept, each as two digits in MM-dd form, and the month
                    // alone as MM, so the member's birth year plays no part in matching.
                    vipBirthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }


            // Joins each promotion to its effective entries and to the branch's consumption row in
            // OverAlllimit; the ItemId and Barcode test in WHERE means only promotions with an
            // entry for this exact item and barcode survive. When several qualify, the one with
            // the latest OperDate wins through LIMIT 1. string.Format gets no arguments and
            // returns the text unchanged, but a literal brace added to this SQL would have to be
            // doubled.
            string sql = string.Format(@"SELECT  A.Id
                                                   ,B.limitQty
                                                   ,B.OverAlllimitQty
                                                   ,ifnull(C.ActualQty,0) as ActualQty
                                                   ,B.PromotionFlag
                                                   ,B.Discount
                                                   ,B.PromotionPrice
                                                   ,A.VipDiscountFlag
                                                   ,ThresholdQty
                                                   ,ifnull(VipStageQty,0) as VipStageQty
                                                   ,ApportionPrice
                                                   ,A.PromotionIntegralFlag
                                                   ,A.PromotionIntegralSet
                                                   ,A.LimitedTimes
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
                                         LEFT JOIN OverAlllimit C ON A.Id=C.SheetId  AND C.BranchId=@BranchId And C.ItemId=B.ItemId And C.Barcode=B.Barcode
                       WHERE ( (A.PromotionModel='1' AND PromotionFun='1') OR (A.PromotionModel='2' AND PromotionFun='6') )		
	                                     AND " + PublicFliter(vipId) + @"	
                                         AND B.ItemId=@ItemId and B.Barcode = @Barcode
	                                     ORDER BY OperDate DESC   LIMIT 1   ");

            // The parameter list is built fresh on each call, and its names must match both the
            // text here and the fragment from PublicFliter.
            List<SQLiteParameter> myParameters = new List<SQLiteParameter>();
            // @BranchId is the plain branch id, used in the OverAlllimit join so ActualQty is read
            // for this branch only.
            myParameters.Add(new SQLiteParameter("@BranchId", BranchId));
            // The branch id wrapped in commas and LIKE wildcards: branch 07 becomes %,07,%, a
            // pattern that matches 07 only as a whole comma-bounded entry of a list, not as part
            // of 107.
            myParameters.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            myParameters.Add(new SQLiteParameter("@VipClsId", vipId ?? ""));
            myParameters.Add(new SQLiteParameter("@VipId", vipClassName ?? ""));
            // Begin and end date are both today's date in yyyy-MM-dd form, so text comparison
            // orders them the same way as the dates themselves.
            myParameters.Add(new SQLiteParameter("@BeginDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@EndDate", dtime.ToString("yyyy-MM-dd")));
            // DayOfWeek numbers Sunday as 0 through Saturday as 6, so this is a one-digit string
            // from "0" to "6".
            myParameters.Add(new SQLiteParameter("@WeekDay", ((int)dtime.DayOfWeek).ToString("d")));
            // Time of day as four digits on a 24-hour clock, so 2:05 pm becomes "1405" and string
            // comparison orders times correctly.
            myParameters.Add(new SQLiteParameter("@BeginTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@EndTime", dtime.ToString("HHmm")));
            // Day of month without padding, so the 5th gives "5", unlike the zero-padded MM-dd
            // birthday values.
            myParameters.Add(new SQLiteParameter("@Day", dtime.Day.ToString()));
            myParameters.Add(new SQLiteParameter("@ItemId", itemObj.Id));
            myParameters.Add(new SQLiteParameter("@Birthday_Day", vipBirthday));
            myParameters.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            myParameters.Add(new SQLiteParameter("@Barcode", itemObj.BarCode));
            // Of all the bound names, the visible SQL text uses only @BranchId, @ItemId and
            // @Barcode; the rest are there for the fragment returned by PublicFliter.
            DataTable promotionDt = SQLiteHelper.ExecuteDataTable_Base(sql, myParameters.ToArray());
            if (null != promotionDt && promotionDt.Rows.Count > 0)
            {
                // Set to true only here; when no row matches, the caller's value is left as it
                // was.
                IsCSPromotion = true;
                ps_Sheetid = promotionDt.Rows[0]["Id"].ToString();
                string ps_PromotionFlag = promotionDt.Rows[0]["PromotionFlag"].ToString();
                string ps_Discount = promotionDt.Rows[0]["Discount"].ToString();
                string ps_Price_ = promotionDt.Rows[0]["PromotionPrice"].ToString();
                double limitQty = Convert.ToDouble(promotionDt.Rows[0]["limitQty"].ToString());
                // A cap of zero or less is replaced by 1000000, so an unset overall limit does not
                // block the sale.
                OverAlllimitQty = Convert.ToDouble(promotionDt.Rows[0]["OverAlllimitQty"].ToString()) <= 0 ? 1000000 : Convert.ToDouble(promotionDt.Rows[0]["OverAlllimitQty"].ToString());
                // ifnull in the query turns a missing OverAlllimit row into 0, so a promotion with
                // no consumption recorded yet starts from zero.
                double ActualQty = Convert.ToDouble(promotionDt.Rows[0]["ActualQty"].ToString());
                // Remaining overall quantity, floored at zero: a cap of 50 with 48 already sold
                // leaves 2, and with 52 sold leaves 0.
                double overQty = Convert.ToDouble(OverAlllimitQty - ActualQty) < 0 ? 0 : Convert.ToDouble(OverAlllimitQty - ActualQty);
                string vipDiscountFlag = promotionDt.Rows[0]["VipDiscountFlag"].ToString();
                // ThresholdQty comes back as VipDayLimitNum and ApportionPrice as
                // VipMonthLimitNum; callers must read these ref outputs by that mapping, not by
                // the column names.
                VipDayLimitNum = BaseUtil.VarToFloat(promotionDt.Rows[0]["ThresholdQty"]);
                VipMonthLimitNum = BaseUtil.VarToFloat(promotionDt.Rows[0]["ApportionPrice"]);
                VipStageQty = BaseUtil.VarToFloat(promotionDt.Rows[0]["VipStageQty"]);
                PromotionIntegralFlag = BaseUtil.VarToStr(promotionDt.Rows[0]["PromotionIntegralFlag"]);
                PromotionIntegralSet = BaseUtil.VarToFloat(promotionDt.Rows[0]["PromotionIntegralSet"]);
                Ps_Price = Convert.ToDouble(ps_Price_);
                vipLimitedTimes =  BaseUtil.VarToFloat(promotionDt.Rows[0]["LimitedTimes"]);
                // Flag 1 means the entry holds a discount rate instead of a fixed price: a
                // RetailPrice of 20 with Discount 0.8 gives 16, and PromotionPrice is then
                // ignored.
                if (ps_PromotionFlag == "1")
                {
                    Ps_Price = itemObj.RetailPrice * Convert.ToDouble(ps_Discount);//价格 = 当前场销价*折扣率
                }
                // Member pricing is applied only when there is a member with a class mode and the
                // promotion's VipDiscountFlag is 1; otherwise the price from the steps above is
                // final.
                if (mainVip != null && mainVip.VipClsMode != null && itemObj != null && vipDiscountFlag == "1")
                {
                    // The class mode must also allow preferential pricing with PreferentialFlag 1,
                    // or the promotion price stands.
                    if (mainVip.VipClsMode.PreferentialFlag == "1")
                    {

                        // PreferentialType 1 stacks the member discount from getNewDiscount on top
                        // of the promotion price; any other type recalculates the price from
                        // itemSellPrice instead.
                        if (mainVip.VipClsMode.PreferentialType == "1")
                        {
                            //取新方法获得最低折扣值
                            double discount_ = getNewDiscount(mainVip, itemObj);
                            // A zero or negative discount from getNewDiscount, or an empty class
                            // id, leaves the promotion price untouched.
                            if ((vipId).Length > 0 && discount_ > 0)
                            {
                                //商品允许会员折扣 且 会员价大于0 则取较小的会员价进行打折计算
                                if (itemObj.POSDiscountFlag == "1" && Ps_Price > itemObj.MinRetailPrice)
                                {

                                    //最低价不为空的时 且 最低价大于场销*折扣则直接取最低价代入否则用新方式计算
                                    if (itemObj.MinRetailPrice > Ps_Price * discount_ && itemObj.MinRetailPrice > 0)
                                    {
                                        // Price is floored at MinRetailPrice: with Ps_Price 16,
                                        // discount 0.9 and MinRetailPrice 15, the discounted 14.4
                                        // is below the floor, so 15 is used.
                                        Ps_Price = itemObj.MinRetailPrice;
                                    }
                                    else
                                    {
                                        // Reached when the discounted price stays at or above the
                                        // floor or the floor is zero: Ps_Price 16 with discount
                                        // 0.9 and MinRetailPrice 10 gives 14.4.
                                        Ps_Price = Ps_Price * discount_;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A zero or negative rate leaves the price from the earlier steps in
                            // place.
                            if (Convert.ToDouble(ps_Discount) > 0)
                            {
                                // Recomputes from the passed-in itemSellPrice and discards the
                                // earlier PromotionPrice or RetailPrice result: itemSellPrice 30
                                // with Discount 0.7 gives 21.
                                Ps_Price = itemSellPrice * Convert.ToDouble(ps_Discount);//价格 = 吊牌价*折扣率
                            }
                        }
                    }
                }
                // Quantity at promotion price is the smaller of the entry's limitQty and the
                // absolute line quantity, so a return line of -5 counts as 5; limitQty 3 gives 3.
                Ps_Count = limitQty > Math.Abs(itemObj.ItemQty) ? Math.Abs(itemObj.ItemQty) : limitQty;
                // Then capped by the remaining overall quantity: with 3 from the step above and 2
                // left overall, Ps_Count becomes 2.
                Ps_Count = overQty > Ps_Count ? Ps_Count : overQty;
            }
            // A non-empty sheet id tells the caller that the ref outputs were filled from that
            // promotion.
            return ps_Sheetid;
        }
        #endregion

        #region 多品特价
        /// <summary>
        /// 多品特价
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="itemObj"></param>
        /// <returns></returns>
        public DataTable multipleSpecial(string BranchId, Vip mainVip, Item itemObj)
        {
            // A fresh table with no columns is returned when the pre-check fails, so callers must
            // test the row count and not rely on the column names.
            DataTable _DT = new DataTable();
            // PromotionFun 21 is the multi-item special; no other code reaches the query below.
            List<DataRow> promotionWayDr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "21").ToList();//多品特价
            // Returns before any SQL runs when no promotion of this kind exists in promotionWayDt.
            if (promotionWayDr.Count() == 0) return _DT;
            DateTime dtime = DateTime.Now;

            string vipId = string.Empty;
            string vipBirthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            string vipClassName = "";
            // Same member handling as GetItemPS: without a class mode, every member and birthday
            // parameter stays empty.
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                vipClassName = mainVip.Id;
                vipId = mainVip.VipClsMode.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    vipBirthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // Gives at most one row for this item and barcode: the matching special with the
            // latest OperDate, with its threshold amount, entry price, entry limit and
            // LimitedTimes. Only PromotionModel 2 rows are considered.
            string sql = string.Format(@"SELECT  A.Id
                                                   ,A.ShresholdAmt
                                                   ,B.PromotionPrice
                                                   ,B.limitQty  
                                                   ,A.LimitedTimes
                                                    FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
                                             WHERE ( A.PromotionModel='2' AND PromotionFun='21')		
	                                               AND " + PublicFliter(vipId) + @"	
	                                               AND B.ItemId=@ItemId and B.Barcode = @Barcode
	                                               ORDER BY OperDate DESC   LIMIT 1 ");
            List<SQLiteParameter> myParameters = new List<SQLiteParameter>();
            // No plain @BranchId is bound here, because this query does not join OverAlllimit;
            // only the comma-wrapped pattern goes to the fragment.
            myParameters.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            myParameters.Add(new SQLiteParameter("@VipClsId", vipId ?? ""));
            myParameters.Add(new SQLiteParameter("@VipId", vipClassName ?? ""));
            myParameters.Add(new SQLiteParameter("@BeginDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@EndDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@WeekDay", ((int)dtime.DayOfWeek).ToString("d")));
            myParameters.Add(new SQLiteParameter("@BeginTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@EndTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@Day", dtime.Day.ToString()));
            myParameters.Add(new SQLiteParameter("@ItemId", itemObj.Id));
            myParameters.Add(new SQLiteParameter("@Barcode", itemObj.BarCode));
            myParameters.Add(new SQLiteParameter("@Birthday_Day", vipBirthday));
            myParameters.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // The result replaces the empty table created above, so the returned columns come from
            // this query alone.
            _DT = SQLiteHelper.ExecuteDataTable_Base(sql, myParameters.ToArray());
            return _DT;
        }
        #endregion


        #region 偶联促销
        /// <summary>
        /// 偶联促销[随积分兑换...]
        /// </summary>
        /// <param name="mainVip"></param>
        /// <param name="BranchId"></param>
        /// <param name="VipClsId"></param>
        public DataTable CombinationFavorable(Vip mainVip, string BranchId, string VipClsId)
        {
            // Returned with no columns when no linked promotion exists, so callers must check the
            // row count.
            DataTable _DT = new DataTable();
            // PromotionFun 8 is the linked offer, queried with PromotionModel 2 below.
            List<DataRow> promotionWayDr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "8").ToList();//偶联促销
            if (promotionWayDr.Count() == 0) return _DT;
            string vipBirthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            string vipClassName = "";
            // Unlike the other lookups, the class id comes from the VipClsId argument, so only a
            // null member is checked here and a member without a class mode still fills @VipId and
            // the birthday values.
            if (mainVip != null)
            {
                vipClassName = mainVip.Id;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    vipBirthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            DateTime dtime = DateTime.Now;
            // Returns every matching promotion with all of its effective entries, with no LIMIT,
            // ordered by ApproveDate oldest first and then by GroupNum. Because of the LEFT JOIN,
            // a promotion with no effective entry still gives one row with empty entry columns,
            // unless the spliced filter tests B.
            string sql = string.Format(@"SELECT  A.Id
                                                        ,A.PromotionAmtFlag
                                                        ,B.ItemId
                                                        ,B.Barcode
                                                        ,B.ThresholdQty
                                                        ,B.PromotionPrice
                                                        ,B.GroupNum
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                            LEFT JOIN PromotionEntry B ON A.ID=B.SHEETID  AND B.EffectFlag='1'
                                                            WHERE A.PromotionModel='2' AND PromotionFun='8'	
	                                                        AND " + PublicFliter(VipClsId) + @"	
	                                                        ORDER BY A.ApproveDate ASC  ,B.GroupNum ");
            List<SQLiteParameter> myParameters = new List<SQLiteParameter>();
            myParameters.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            // An empty string stands in for a null VipClsId so the parameter is always bound.
            myParameters.Add(new SQLiteParameter("@VipClsId", VipClsId ?? ""));
            myParameters.Add(new SQLiteParameter("@VipId", vipClassName ?? ""));
            myParameters.Add(new SQLiteParameter("@BeginDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@EndDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@WeekDay", ((int)dtime.DayOfWeek).ToString("d")));
            myParameters.Add(new SQLiteParameter("@BeginTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@EndTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@Day", dtime.Day.ToString()));
            myParameters.Add(new SQLiteParameter("@Birthday_Day", vipBirthday));
            myParameters.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Each row carries item, barcode, threshold quantity, price and group number, so the
            // caller must group the rows per promotion Id itself.
            _DT = SQLiteHelper.ExecuteDataTable_Base(sql, myParameters.ToArray());
            return _DT;
        }
        #endregion

        #region 满减
        /// <summary>
        /// 查询满减
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="money">金额</param>
        /// <param name="_money">前件金额（不打折）</param>
        /// <returns></returns>
        public DataTable FullDiscount(string BranchId, Vip mainVip, double money,double _money, bool isOld = true)
        {
            // Returned with no columns when no threshold reduction exists, so callers must check
            // the row count.
            DataTable _DT = new DataTable();
            // PromotionFun 5 is the order-level threshold reduction, queried with PromotionModel
            // 1.
            List<DataRow> promotionWayDr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "5").ToList();//满减
            if (promotionWayDr.Count() == 0) return _DT;
            DateTime dtime = DateTime.Now;

            string vipId = string.Empty;
            string vipBirthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            string vipClassName = "";
            if (mainVip != null)
            {
                vipClassName = mainVip.Id;
                // A member without a class mode still fills @VipId and the birthday values, with
                // an empty class id.
                vipId = mainVip.VipClsMode != null ? mainVip.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    vipBirthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            string sql = "";
            // With isOld true, only promotions whose threshold is already met qualify:
            // PromotionAmtFlag 1 compares ShresholdAmt with money and flag 0 with _money. Of
            // those, the highest threshold wins, then the latest OperDate, then the highest Id.
            // With money 250 and thresholds of 100, 200 and 300 on flag 1, the 200 promotion is
            // returned. With isOld false there is no amount test, so the highest-threshold
            // promotion is returned whatever was spent.
            if (isOld)
            {
                //比较满减金额相同的情况下，取后修改的
                sql = string.Format(@"SELECT  A.Id
                                                        ,A.FoldedFlag
                                                        ,A.Discount
                                                        ,A.VipDiscountFlag
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='1' AND PromotionFun='5'	
	                                                        AND " + PublicFliter(vipId) + @"	
                                                            AND  ((ShresholdAmt<=@Money AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<=@PreMoney AND PromotionAmtFlag='0' ))  
	                                                         ORDER BY   A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1  ");
            }
            else
            {
                //查询最大的满减值，前台展示
                sql = string.Format(@"SELECT  A.Id
                                                        ,A.FoldedFlag
                                                        ,A.Discount
                                                        ,A.VipDiscountFlag
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='1' AND PromotionFun='5'	
	                                                        AND " + PublicFliter(vipId) + @"	
	                                                         ORDER BY   A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1  ");
            }
            List<SQLiteParameter> myParameters = new List<SQLiteParameter>();
            myParameters.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            myParameters.Add(new SQLiteParameter("@VipClsId", vipId ?? ""));
            myParameters.Add(new SQLiteParameter("@VipId", vipClassName ?? ""));
            myParameters.Add(new SQLiteParameter("@BeginDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@EndDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@WeekDay", ((int)dtime.DayOfWeek).ToString("d")));
            myParameters.Add(new SQLiteParameter("@BeginTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@EndTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@Day", dtime.Day.ToString()));
            myParameters.Add(new SQLiteParameter("@Birthday_Day", vipBirthday));
            myParameters.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Both amounts are bound on every path, though only the isOld query refers to them.
            myParameters.Add(new SQLiteParameter("@Money", money));
            myParameters.Add(new SQLiteParameter("@PreMoney", _money));
            // At most one row comes back, with the promotion's FoldedFlag, Discount,
            // VipDiscountFlag and LimitedTimes.
            _DT = SQLiteHelper.ExecuteDataTable_Base(sql, myParameters.ToArray());
            return _DT;
        }
        #endregion

        #region 单品满减
        /// <summary>
        /// 查询单品满减
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <returns></returns>
        public DataTable ItemFullDiscount(string BranchId, Vip mainVip)
        {
            DataTable _DT = new DataTable();
            // PromotionFun 30 is the item-level threshold reduction; with no such row in
            // promotionWayDt the method returns before any SQL runs.
            List<DataRow> promotionWayDr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "30").ToList();
            if (promotionWayDr.Count() == 0) return _DT;
            DateTime dtime = DateTime.Now;
            string vipId = string.Empty;
            string vipBirthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            string vipClassName = "";
            if (mainVip != null)
            {
                vipClassName = mainVip.Id;
                // A member without a class mode still supplies its own Id and birthday, with an
                // empty class id.
                vipId = mainVip.VipClsMode != null ? mainVip.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    vipBirthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // No amount or item is filtered here: every matching promotion comes back with one row
            // per effective entry, each with that entry's ItemId and Barcode. Rows are ordered by
            // highest threshold first, then latest OperDate, then highest Id, so the caller can
            // stop at the first row whose threshold its item total reaches.
            string sql = string.Format(@"SELECT  A.Id,a.ShresholdAmt,
                                                        a.Discount,
                                                        a.FoldedFlag,
                                                        b.ItemId,
                                                        b.Barcode,
                                                        A.VipDiscountFlag,
                                                        A.LimitedTimes
                                                        FROM Promotion A
                                                            LEFT JOIN PromotionEntry B ON A.Id=B.SheetId AND B.EffectFlag='1'
                                                            WHERE A.PromotionModel='1' AND PromotionFun='30'
	                                                        AND " + PublicFliter(vipId) + @"	
	                                                         ORDER BY   A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC ");
            List<SQLiteParameter> myParameters = new List<SQLiteParameter>();
            myParameters.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            myParameters.Add(new SQLiteParameter("@VipClsId", vipId ?? ""));
            myParameters.Add(new SQLiteParameter("@VipId", vipClassName ?? ""));
            myParameters.Add(new SQLiteParameter("@BeginDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@EndDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@WeekDay", ((int)dtime.DayOfWeek).ToString("d")));
            myParameters.Add(new SQLiteParameter("@BeginTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@EndTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@Day", dtime.Day.ToString()));
            myParameters.Add(new SQLiteParameter("@Birthday_Day", vipBirthday));
            myParameters.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // The whole result set is returned with no LIMIT, so its size grows with the number of
            // entries across all matching promotions.
            _DT = SQLiteHelper.ExecuteDataTable_Base(sql, myParameters.ToArray());
            return _DT;
        }
        #endregion

        #region 品牌满减
        /// <summary>
        /// 查询品牌满减
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <returns></returns>
        public DataTable BrandFullDiscount(string BranchId, Vip mainVip)
        {
            DataTable _DT = new DataTable();
            // PromotionFun 28 is the brand-level threshold reduction; the pre-check and member
            // handling match ItemFullDiscount.
            List<DataRow> promotionWayDr = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "28").ToList();//品牌满减
            if (promotionWayDr.Count() == 0) return _DT;
            DateTime dtime = DateTime.Now;
            string vipId = string.Empty;
            string vipBirthday = string.Empty;
            string vipBirthday_Month = string.Empty;
            string vipClassName = "";
            if (mainVip != null)
            {
                vipClassName = mainVip.Id;
                vipId = mainVip.VipClsMode != null ? mainVip.VipClsMode.Id : string.Empty;
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    vipBirthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    vipBirthday_Month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }
            // Same shape and ordering as the item-level query, but each entry row carries a
            // BrandId instead of an item and barcode, so the caller matches sale lines to
            // promotions by brand.
            string sql = string.Format(@"SELECT  A.Id,a.ShresholdAmt,
                                                        a.Discount,
                                                        a.FoldedFlag,
                                                        b.BrandId,
                                                        A.VipDiscountFlag,
                                                        A.LimitedTimes
                                                        FROM Promotion A
                                                            LEFT JOIN PromotionEntry B ON A.Id=B.SheetId AND B.EffectFlag='1'
                                                            WHERE A.PromotionModel='1' AND PromotionFun='28'
	                                                        AND " + PublicFliter(vipId) + @"	
	                                                         ORDER BY   A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC ");
            List<SQLiteParameter> myParameters = new List<SQLiteParameter>();
            myParameters.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            myParameters.Add(new SQLiteParameter("@VipClsId", vipId ?? ""));
            myParameters.Add(new SQLiteParameter("@VipId", vipClassName ?? ""));
            myParameters.Add(new SQLiteParameter("@BeginDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@EndDate", dtime.ToString("yyyy-MM-dd")));
            myParameters.Add(new SQLiteParameter("@WeekDay", ((int)dtime.DayOfWeek).ToString("d")));
            myParameters.Add(new SQLiteParameter("@BeginTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@EndTime", dtime.ToString("HHmm")));
            myParameters.Add(new SQLiteParameter("@Day", dtime.Day.ToString()));
            myParameters.Add(new SQLiteParameter("@Birthday_Day", vipBirthday));
            myParameters.Add(new SQLiteParameter("@Birthday_Month", vipBirthday_Month));
            // Every matching row is returned with no LIMIT; picking the one to apply is left to
            // the caller.
            _DT = SQLiteHelper.ExecuteDataTable_Base(sql, myParameters.ToArray());
            return _DT;
        }
        #endregion

        #region 外部促销赠品
        /// <summary>
        /// 查询外部促销赠品项目
        /// </summary>
        /// <returns></returns>
        public DataTable OutSideItems(string PromotionId)
        {
            // No promotionWayDt pre-check and no date or member parameters here; the lookup
            // depends only on the promotion id given.
            DataTable _DT = new DataTable();
            // Lists the outside gift items recorded for one promotion sheet; an id with no rows
            // gives an empty table with these three columns.
            string sql = string.Format(" SELECT ItemId,Barcode,SheetId FROM PromotionOutsideItem where SheetId = @Id");
            List<SQLiteParameter> myParameters = new List<SQLiteParameter>();
            myParameters.Add(new SQLiteParameter("@Id", PromotionId));
            // The result replaces the placeholder table created above.
            _DT = SQLiteHelper.ExecuteDataTable_Base(sql, myParameters.ToArray());
            return _DT;
        }
        #endregion
    }
}
