/*
 * Picks gift-certificate promotions, works out a member's discount rate for an item, reads a
 * stored sync timestamp, builds a shared SQL filter for active promotions, and fetches points
 * settings for a set of promotions. AllGiftCertificate builds its query around the WHERE fragment
 * from PublicFliter. It must bind every named parameter that fragment uses (week day, day of
 * month, branch pattern, birthday parts, date and time bounds, member class and member id).
 * Queries go through SQLiteHelper's ExecuteDataTable_Base and ExecuteScalar_Base. Apart from the
 * promotionWayDt gate, no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JalnoVo;
using Quanerel.Core;

namespace MiraRen
{
    /// <summary>
    /// 促销活动表
    /// 促销活动优惠方式表
    /// </summary>
    public partial class PromotionDao : SQLiteHelper
    {
        /// <summary>
        /// 获取全部礼品券数据
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="money"></param>
        /// <param name="_money"></param>
        /// <param name="isOld"></param>
        /// <returns></returns>
        public System.Data.DataTable AllGiftCertificate(string BranchId, Vip mainVip, double money, double _money, bool isOld = true)
        {
            System.Data.DataTable dtAll = new System.Data.DataTable();
            // Gate on the preloaded promotionWayDt rows: if no row has PromotionFun "22", the
            // database is not queried and an empty, column-less table is returned.
            List<DataRow> dataRowsCountOnly = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "22").ToList();
            if (dataRowsCountOnly.Count() == 0) //只做查看
            {
                return dtAll;
            }

            // Taken once, so the date, week day, time and day-of-month parameters all describe the
            // same instant.
            DateTime now = DateTime.Now;
            //按 会员类型  会员生日，会员活动，按金额大于等于换购的会员取会员类型最近开始会员类型的 活动，如果会员类型没有的话则按公共的取一条数据。
            string ClsId = string.Empty, birthday = string.Empty, month = string.Empty;
            string vipId = "";
            if (null != mainVip)
            {
                vipId = mainVip.Id;
                ClsId = mainVip.VipClsMode != null ? mainVip.VipClsMode.Id : string.Empty;
                // Birthdays equal to DateTime.MinValue or 1900-01-01 are treated as "not set" and
                // leave birthday and month empty, which makes the birthday conditions in
                // PublicFliter fail. For example, 1990-03-07 gives birthday "03-07" and month
                // "03".
                if (!string.IsNullOrEmpty(mainVip.Birthday) && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
                {
                    birthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    month = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }
            }

            string sql = "";
            // With isOld, a promotion qualifies only if its ShresholdAmt is reached:
            // PromotionAmtFlag '1' compares against money and '0' against _money. Without it there
            // is no threshold check at all.
            if (isOld)
            {
                // The ordering keeps the highest threshold that was met, then the latest OperDate,
                // then the highest Id. For example, with thresholds 100 and 200 and money 250, the
                // 200 row wins; with money 150, the 100 row wins.
                sql = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag                                                        
                                                        ,A.ProfitAmt
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='6' AND PromotionFun='22'	
	                                                        AND {2}	
                                                       AND  ((ShresholdAmt<={0} AND PromotionAmtFlag='1' ) OR ( ShresholdAmt<={1} AND PromotionAmtFlag='0' ))  
	                                                         ORDER BY   A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1  "
                                                , money, _money, PublicFliter(ClsId));
            }
            else
            {
                sql = string.Format(@"SELECT  A.Id
                                                        ,MultiplicateFlag                                                        
                                                        ,A.ProfitAmt
                                                        ,A.PromotionAmtFlag
                                                        ,A.ShresholdAmt
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
                                                              WHERE A.PromotionModel='6' AND PromotionFun='22'	
	                                                        AND {0}	
	                                                         ORDER BY   A.ShresholdAmt DESC,A.OperDate DESC ,A.Id DESC  LIMIT 1  "
                                                , PublicFliter(ClsId));
            }

            List<SQLiteParameter> prams = new List<SQLiteParameter>();
            // Wrapped as "%,id,%" for the LIKE test in PublicFliter, so a match needs the
            // promotion's BranchId to hold the id between commas; an empty BranchId matches every
            // branch.
            prams.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));
            prams.Add(new SQLiteParameter("@VipClsId", ClsId ?? ""));
            prams.Add(new SQLiteParameter("@VipId", vipId));
            prams.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));
            prams.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));
            // DayOfWeek counts Sunday as 0, and PublicFliter adds 1 to use this as a 1-based
            // substr index into WeekdayStr.
            prams.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));
            // Times are four-digit strings such as "0930", so the BeginTime/EndTime checks in
            // PublicFliter are text comparisons, which order correctly because of the fixed width.
            prams.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            prams.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));
            prams.Add(new SQLiteParameter("@Day", now.Day.ToString()));
            prams.Add(new SQLiteParameter("@Birthday_Day", birthday));
            prams.Add(new SQLiteParameter("@Birthday_Month", month));

            // Because of LIMIT 1 the result holds zero or one row.
            dtAll = ExecuteDataTable_Base(sql, prams.ToArray());
            return dtAll;
        }

        /// <summary>
        /// 获取最新的折扣率
        /// </summary>
        /// <param name="mainVip"></param>
        /// <param name="itemObj"></param>
        /// <returns></returns>
        public double getNewDiscount(JalnoVo.Vip mainVip, JalnoVo.Item itemObj)
        {
            // A missing member or item yields a rate of 0, not the class default.
            if (null == mainVip || null == itemObj)
                return 0;

            // The class-wide discount is the result unless a per-category or per-brand row
            // overrides it below.
            double discount = mainVip.VipClsMode.Discount;
            //是否优惠商品
            if ("1" == mainVip.VipClsMode.PreferentialFlag && "1" == mainVip.VipClsMode.PreferentialType)
            {
                //按 单品,  品类
                if (mainVip.VipClsMode.DiscountType == "1")
                {
                    var itemClsDAO = new ItemClsDAO();
                    List<ItemCls> cls = itemClsDAO.GetClsListByChild(itemObj.ItemClsId);

                    string ClassIdList = "";
                    List<SQLiteParameter> clsParams = new List<SQLiteParameter>();
                    foreach (ItemCls c in cls)
                    {
                        // Each category id becomes its own parameter (@Cls0, @Cls1, …) so the IN
                        // list is built from placeholders; null ids are bound as "".
                        string paramName = "@Cls" + clsParams.Count;
                        ClassIdList = ClassIdList + paramName + ",";
                        clsParams.Add(new SQLiteParameter(paramName, c.Id ?? ""));
                    }

                    // When GetClsListByChild returns nothing, the query is skipped and the
                    // class-wide discount stands.
                    if (ClassIdList.Length > 0)
                    {
                        ClassIdList = ClassIdList.Substring(0, ClassIdList.Length - 1);
                        clsParams.Add(new SQLiteParameter("@VipClsId", mainVip.VipClsMode.Id ?? ""));
                        // If several listed categories have a discount row, the one with the
                        // largest ClsOrBrandId as text wins, since only the first row is read.
                        System.Data.DataTable vipClsDiscountTab = SQLiteHelper.ExecuteDataTable_Base("select Discount from VipClsDiscount where VipClsId=@VipClsId and ClsOrBrandId in (" + ClassIdList + ")  order by ClsOrBrandId desc", clsParams.ToArray());
                        if (vipClsDiscountTab != null && vipClsDiscountTab.Rows.Count > 0)
                        {
                            discount = System.Convert.ToDouble(vipClsDiscountTab.Rows[0]["Discount"].ToString());
                        }
                    }
                }
                else if (mainVip.VipClsMode.DiscountType == "2")
                {
                    //按品牌
                    SQLiteParameter[] brandParams = new SQLiteParameter[]
                    {
                        new SQLiteParameter("@VipClsId", mainVip.VipClsMode.Id ?? ""),
                        new SQLiteParameter("@BrandId", itemObj.ItemBrandId ?? "")
                    };
                    // Brand mode needs an exact ClsOrBrandId match; with no row, the class-wide
                    // discount stands.
                    var vipClsDiscountTab = SQLiteHelper.ExecuteDataTable_Base("select Discount from VipClsDiscount where VipClsId=@VipClsId and ClsOrBrandId=@BrandId", brandParams);
                    if (vipClsDiscountTab != null && vipClsDiscountTab.Rows.Count > 0)
                    {
                        discount = System.Convert.ToDouble(vipClsDiscountTab.Rows[0]["Discount"].ToString());
                    }
                }
            }
            return discount;
        }
        /// <summary>
        /// 取得总仓的数据时间
        /// </summary>
        /// <returns></returns>
        public string GetOverAlllimitLastDate()
        {
            string xsql = string.Format("select lastdate  from  ts_t_transtype_info  where funname='OverAlllimitEntity'");
            string strDate = BaseUtil.VarToStr(SQLiteHelper.ExecuteScalar_Base(xsql, null));
            // An empty or missing lastdate falls back to a fixed default timestamp, so callers
            // always get a non-empty string.
            strDate = string.IsNullOrEmpty(strDate) ? "2018-05-30 00:00:00" : strDate;
            return strDate;
        }


        /// <summary>
        /// 公用的条件过滤
        /// </summary>
        /// <param name="VipClsId"></param>
        /// <returns></returns>
        public string PublicFliter(string VipClsId)
        {
            // The fragment refers to the promotion table as alias A, so callers' queries must use
            // that alias.
            string filter = "";
            //星期 日、一、二、三、四、五、六
            filter += @" ((A.PromotionDayFlag='0' AND substr(A.WeekdayStr, @WeekDay+1 ,1)='1') OR (A.PromotionDayFlag='1' AND EXISTS(select 1 from PromotionDay pd where pd.SheetId=A.Id and pd.Day=@Day))) ";
            // This sentinel value returns only the day rule and skips the branch, date, member and
            // approval checks.
            if (VipClsId == "GetItemPS")
            {
                return filter;
            }
            // The birthday tests compare against SQLite's date('now'), which is UTC, not the
            // client clock used for the other parameters. VipBirthdayFlag '1' needs the same month
            // and day, and '2' the same month.
            filter += @" AND (A.BranchId ='' OR A.BranchId LIKE @BrandId ) 
                             AND (
                                  a.VipBirthdayFlag='0'
                                  or (a.VipBirthdayFlag='1' and length(@Birthday_Day)>0 and @Birthday_Day=substr(date('now'),6,5))
                                  or (a.VipBirthdayFlag='2' and length(@Birthday_Month)>0 and @Birthday_Month=strftime('%m',date('now')) )
                              ) 
                            AND A.BeginDate<= datetime(@BeginDate)
	                        AND A.EndDate>=datetime(@EndDate)
                            AND A.BeginTime<=@BeginTime
	                        AND A.EndTime>=@EndTime    
                            AND A.EffectFlag=1 AND A.ApproveFlag=1";
            // With a member class, promotions with flag 0 or 3 are open. Flag 1 needs a
            // SheetVipClsGrant row for @VipClsId. Flag 4 needs @VipId in a VipGroupRelation group
            // that is granted to the sheet.
            if (!string.IsNullOrEmpty(VipClsId))
            {
                filter += @" AND (A.PromotionFlag='0' OR A.PromotionFlag='3' OR (A.PromotionFlag='1' AND A.Id in (select distinct SheetId from SheetVipClsGrant where VipClsId=@VipClsId)) 
                                       OR (A.PromotionFlag='4' AND @VipId in (select distinct VipGroupRelation.VipId from SheetVipClsGrant left join VipGroupRelation on SheetVipClsGrant.VipClsId=VipGroupRelation.VipGroupId and SheetVipClsGrant.SheetId=A.Id))
                                     )";
            }
            else
            {
                // With no member class, only PromotionFlag 0 and 2 promotions pass.
                filter += @" AND (A.PromotionFlag='0' OR A.PromotionFlag='2')";
            }

            return filter;
            
        }

        public DataTable GetPromotionIntegralInfo(List<string> sheetIds)
        {
            // Returns null, not an empty table, for null or empty input.
            if (sheetIds == null || sheetIds.Count <= 0) return null;

            // Builds one placeholder per id, for example two ids give "@Id0,@Id1", bound below in
            // the same order.
            string ids = string.Join(",", sheetIds.Select((o, i) => "@Id" + i));
            List<SQLiteParameter> prams = new List<SQLiteParameter>();
            for (int i = 0; i < sheetIds.Count; i++)
            {
                prams.Add(new SQLiteParameter("@Id" + i, sheetIds[i] ?? ""));
            }

            string sql = string.Format("select Id,PromotionIntegralFlag,PromotionIntegralSet from Promotion where Id in ({0})", ids);
            var tab = SQLiteHelper.ExecuteDataTable_Base(sql, prams.ToArray());

            return tab;
        }
    }
}
