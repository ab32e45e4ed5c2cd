/*
 * Looks up the promotion that applies to one sold item in a local SQLite database and hands back
 * its Id, adjusted price and limits. A static table of the promotion kinds active today is loaded
 * once and read first, so the brand, category and threshold lookups skip their own query when no
 * promotion of their kind is running. Each lookup takes the member class, member id and birthday
 * from the Vip, binds date, weekday and time-of-day parameters, appends the fragment returned by
 * PublicFliter, and reads the best matching row. Results go back through ref parameters. The brand
 * and category lookups first check the exclusion list; they and the threshold lookup may then
 * apply the member's own discount, without dropping below a positive MinRetailPrice in that step.
 * A separate query returns all entry rows of one promotion for a branch.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using JalnoVo;
using Quanerel.Core;
using System.Linq;

using VelleVel;
using System.Data.Common;

namespace MiraRen
{
    /// <summary>
    /// 促销DAO
    /// </summary>
    public partial class PromotionDao : SQLiteHelper
    {
        /// <summary>
        /// The field is static, so every PromotionDao instance shares it. It holds the PromotionFun
        /// column of each promotion that was active when it was loaded, and the GetItem* lookups
        /// scan it before running their own queries.
        /// </summary>
        public static DataTable PromotionWayDt;//促销方式缓存数据表
        //构造
        public PromotionDao()
        {
            // Each construction calls the base helper's CreateConnectionString_Base before the
            // instance runs any query.
            SQLiteHelper.CreateConnectionString_Base();
        }
        /// <summary>
        /// Loads the shared cache lazily. It queries only when the table is null or has no rows, so
        /// a non-empty table is returned unchanged on every later call, whichever instance asks.
        /// </summary>
        public DataTable promotionWayDt
        {
            get
            {
                if (PromotionWayDt == null || PromotionWayDt.Rows.Count == 0)
                {
                    DateTime newDate = DateTime.Now;
                    // Keeps promotions flagged effective and approved whose BeginDate to EndDate
                    // range contains today. Both bounds are compared with datetime() of a
                    // date-only string, which is midnight of the current day.
                    String sql = @"SELECT PromotionFun 
                                        FROM Promotion a
                                       WHERE A.EffectFlag=1 AND
                                             A.ApproveFlag=1 AND
                                             A.EndDate >= datetime(@newDate) AND A.BeginDate <=datetime(@newDate) ";
                    List<SQLiteParameter> sp = new List<SQLiteParameter>();
                    sp.Add(new SQLiteParameter("@newDate", newDate.ToString("yyyy-MM-dd")));
                    // If no promotion is active the result has no rows, so the next access runs
                    // the query again.
                    PromotionWayDt = ExecuteDataTable_Base(sql, sp.ToArray());
                }
                return PromotionWayDt;
            }
        }
        /// <summary>
        /// 获取特价促销活动
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="itemObj"></param>
        /// <param name="Ps_Count"></param>
        /// <returns></returns>
        public string GetItemVipPromotion(string BranchId, Vip mainVip, Item itemObj, ref double Ps_Count, ref double Ps_Price, ref double Ps_Integral, ref int LimitedTimes, ref double VipStageQty)
        {
            // Returns the Id of the newest member special-price promotion (model '2', PromotionFun
            // '56') for this item and barcode, or an empty string. The ref outputs are written
            // only when a row is found; otherwise they keep the caller's values.
            string r = string.Empty;
            DateTime now = DateTime.Now;
            // Vipid,BirthDay

            String VipClsId = string.Empty;
            String Vipid = string.Empty;
            String Birthday = string.Empty;
            String BirthMonth = string.Empty;
            // Member class, id and birthday stay empty unless both the member and its class object
            // exist, so a member without a class is treated here like no member. The two fixed
            // dates count as no birthday. Any other non-empty string must parse, because
            // Convert.ToDateTime throws on an unreadable value.
            if (mainVip != null && mainVip.VipClsMode != null)
            {
                VipClsId = mainVip.VipClsMode.Id;
                Vipid = mainVip.Id;
                if ((!String.IsNullOrEmpty(mainVip.Birthday))
                   && (Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0)
                    && (Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    // With the MM-dd and MM formats, month 3 day 7 gives "03-07" and "03", which
                    // are bound later as @Birthday_Day and @Birthday_Month.
                    Birthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }

            }

            //会员特价促销
            string pmsql = string.Format(@"SELECT  A.Id
                                                   ,B.limitQty
                                                   ,B.PromotionPrice
                                                   ,ThresholdQty
                                                   ,LimitedTimes
                                                   ,ifnull(VipStageQty,0) as VipStageQty
                                              FROM Promotion A
	                                     LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
                                            WHERE A.PromotionModel='2' AND PromotionFun='56'		
	                                          AND " + PublicFliter(VipClsId) + @"	 
                                              AND B.ItemId=@ItemId and B.Barcode = @Barcode
	                                          ORDER BY OperDate DESC   LIMIT 1   ");
            // Every candidate parameter name is bound here. @BrandId carries the branch wrapped in
            // commas and percent signs, so branch 12 becomes "%,12,%", a LIKE pattern for a
            // comma-separated list.
            List<SQLiteParameter> ParaList56 = new List<SQLiteParameter>();
            ParaList56.Add(new SQLiteParameter("@BranchId", BranchId));//门店
            ParaList56.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));//可用门店
            ParaList56.Add(new SQLiteParameter("@VipClsId", (VipClsId ?? "")));//会员级别
            ParaList56.Add(new SQLiteParameter("@VipId", (Vipid ?? ""))); //用于控制单个会员
            ParaList56.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));//开始时间
            ParaList56.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));//结束时间
            // DayOfWeek counts Sunday as 0 through Saturday as 6, so a Sunday binds "0". The two
            // time parameters use 24-hour HHmm, so 14:05 gives "1405".
            ParaList56.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));//星期
            ParaList56.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            ParaList56.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));//
            ParaList56.Add(new SQLiteParameter("@Day", now.Day.ToString()));//生日活动
            ParaList56.Add(new SQLiteParameter("@ItemId", itemObj.Id));
            ParaList56.Add(new SQLiteParameter("@Birthday_Day", Birthday));
            ParaList56.Add(new SQLiteParameter("@Birthday_Month", BirthMonth));
            ParaList56.Add(new SQLiteParameter("@Barcode", itemObj.BarCode));
            // A null member binds 0 for @Integral. itemObj is dereferenced without a null check,
            // so it must not be null.
            ParaList56.Add(new SQLiteParameter("@Integral", (mainVip != null ? mainVip.Integral : 0)));
            ParaList56.Add(new SQLiteParameter("@ItemQty", itemObj.ItemQty));

            DataTable dt56 = ExecuteDataTable_Base(pmsql, ParaList56.ToArray());
            if (dt56 != null && dt56.Rows.Count > 0)
            {

                r = dt56.Rows[0]["Id"].ToString();
                string PromotionPrice = dt56.Rows[0]["PromotionPrice"].ToString();
                double limitQty = Convert.ToDouble(dt56.Rows[0]["limitQty"].ToString());

                Ps_Integral = Convert.ToDouble(dt56.Rows[0]["ThresholdQty"].ToString());
                // Ps_Count below is the smaller of limitQty and the absolute sold quantity, so a
                // return counts by its size. A limit of 5 with quantity -3 gives 3, and a limit of
                // 2 with quantity 4 gives 2.
                Ps_Price = Convert.ToDouble(PromotionPrice);
                //库存控制
                Ps_Count = ((limitQty > (Math.Abs(itemObj.ItemQty))) ? Math.Abs(itemObj.ItemQty) : limitQty);
                LimitedTimes = BaseUtil.VarToInt(dt56.Rows[0]["LimitedTimes"].ToString(), 0);
                // VipStageQty is already 0 when NULL because of ifnull in the query.
                VipStageQty = BaseUtil.VarToFloat(dt56.Rows[0]["VipStageQty"]);
            }

            return r;
        }

        //获取促销活动详细商品
        public DataTable GetList(string PromotionId, string BranchId)
        {
            // Rows come from inner joins, so an entry whose promotion, item or unit row is missing
            // is dropped. The left joins only add optional data for @BranchId.
            DataTable dr = new DataTable();
            //商品分店定价
            string sql = string.Format(@"select PromotionEntry.ItemId
                                                , (cast(PromotionEntry.ThresholdQty as text)  ) as  ThresholdQty                      
                                                , cast(ifnull(ItemBranch.RetailPrice ,Item.RetailPrice )as double)  as  ReferReatailPrice
                                                , PromotionEntry.PromotionPrice
                                                ,PromotionEntry.Barcode as Barcode
                                                ,Item.Name as ItemName
                                                ,Item.MnemonicCode as MnemonicCode
                                                ,Unit.Name as UnitName
                                                ,Item.StockFlag
                                                ,Promotion.PresentFlag
                                                ,cast(ifnull(Promotion.PresentChooseNum,0)as double) as PresentChooseNum
                                                ,(PromotionEntry.ThresholdQty) as  UserQty
                                                ,0 as IsItemBarcodeUnit  
                                                ,PromotionEntry.SheetId as PromotionId
                                                ,Item.ValuationFlag
                                                ,PromotionEntry.OverAlllimitQty
                                                ,cast(ifnull(C.ActualQty,0) as double) as ActualQty
                                                ,cast(ifnull(PromotionEntry.limitQty,0) as double) as  limitQty
                                                ,cast(ifnull(PromotionEntry.VipDayLimitQty,0) as double) as VipDayLimitQty
                                                ,cast(ifnull(PromotionEntry.VipMonthLimitQty,0) as double) as VipMonthLimitQty
                                                ,cast(ifnull(PromotionEntry.VipStageQty,0) as double) as  VipStageQty
                                                ,'' as PGStockQty
                                                ,'' as PGStockQtyFlag
                                                ,Promotion.LimitedTimes as HasLimitedTimes
                                                ,'' as LastLimitedTimes
                                           from PromotionEntry 
                                     inner join Promotion on Promotion.Id =PromotionEntry.SheetId
                                     inner join Item on PromotionEntry.ItemId=Item.Id 
                                     inner join Unit on Item.UnitId=Unit.id        
                                      left join ItemBranch on PromotionEntry.ItemId=itembranch.itemid and ItemBranch.BranchId=@BranchId
                                      LEFT JOIN OverAlllimit C ON Promotion.Id=C.SheetId  AND C.BranchId=@BranchId And C.ItemId=PromotionEntry.ItemId And C.Barcode=PromotionEntry.Barcode
                                          where PromotionEntry.SheetId =@PromotionId and 
                                                 Flag = '1' and 
                                                 PromotionEntry.EffectFlag = '1'");
            //商品分店定价
            List<SQLiteParameter> sp = new List<SQLiteParameter>()
            {
               new SQLiteParameter("@PromotionId",PromotionId),
                new SQLiteParameter("@BranchId",BranchId)//分店定价
            };
            // @BranchId serves both the ItemBranch join and the OverAlllimit join.
            return ExecuteDataTable_Base(sql, sp.ToArray());
        }


        /// <summary>
        /// 品牌折扣
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="itemObj"></param>
        /// <param name="Plprice"></param>
        /// <returns></returns>
        public string GetItemPLbrandPrice(string BranchId, Vip mainVip, Item itemObj, double itemSellPrice, ref double Plprice, ref double vipLimitedTimes)
        {

            // Returns the Id of the newest brand-discount promotion (PromotionFun '3') for the
            // item's brand, or an empty string. The discounted price goes to Plprice and the
            // promotion's LimitedTimes to vipLimitedTimes.
            string r = string.Empty;

            // With no active kind '3' in the cache, the method returns without querying and leaves
            // both ref outputs untouched.
            List<DataRow> p = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "3").ToList();//品牌折扣
            if (p.Count() == 0)
            {
                return r;
            }

            DateTime now = DateTime.Now;

            // Vipid,BirthDay

            string VipClsId = string.Empty;
            String Birthday = string.Empty;
            String BirthMonth = string.Empty;
            String Vipid = "";
            // VipClsId also gates the member-discount step further down, which needs a non-empty
            // class id.
            if ((mainVip != null) && (mainVip.VipClsMode != null))
            {
                VipClsId = mainVip.VipClsMode.Id;
                Vipid = mainVip.Id;
                if ((!String.IsNullOrEmpty(mainVip.Birthday))
                && (Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0)
                 && (Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    Birthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }

            }

            // Entries are matched by BrandId. Ties on OperDate go to the higher Id, and only one
            // row is read.
            string pmsql = string.Format(@"SELECT  A.Id,B.Discount,A.VipDiscountFlag,A.LimitedTimes  FROM Promotion A
	                                                        LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
	                                                        WHERE  A.PromotionModel='1' AND PromotionFun='3'	
                                                                AND " + PublicFliter(VipClsId) + @"	
                                                                AND B.BrandId=@ItemBrandId
	                                                            ORDER BY A.OperDate DESC ,A.Id DESC LIMIT 1 ");
            List<SQLiteParameter> ParaList3 = new List<SQLiteParameter>();
            ParaList3.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));//可用门店
            ParaList3.Add(new SQLiteParameter("@VipClsId", (VipClsId ?? "")));//会员级别
            ParaList3.Add(new SQLiteParameter("@VipId", (Vipid ?? ""))); //用于控制单个会员
            ParaList3.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));//开始时间
            ParaList3.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));//结束时间
            ParaList3.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));//星期
            ParaList3.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            ParaList3.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));//
            ParaList3.Add(new SQLiteParameter("@Day", now.Day.ToString()));//生日活动
            ParaList3.Add(new SQLiteParameter("@Birthday_Day", Birthday));
            ParaList3.Add(new SQLiteParameter("@Birthday_Month", BirthMonth));
            // A null brand binds an empty string, which matches only entries whose BrandId is
            // empty.
            ParaList3.Add(new SQLiteParameter("@ItemBrandId", itemObj.ItemBrandId ?? ""));//商品品牌


            DataTable dt3 = ExecuteDataTable_Base(pmsql, ParaList3.ToArray());
            if (dt3 != null && dt3.Rows.Count > 0)
            {
                r = dt3.Rows[0]["Id"].ToString();
                // vipLimitedTimes is written before the exclusion check, so it stays set even when
                // the method then returns an empty string.
                vipLimitedTimes = BaseUtil.VarToFloat(dt3.Rows[0]["LimitedTimes"]);
                if (!IsInOutsideItems(r, itemObj.Id.Trim(), itemObj.BarCode.Trim()))//判断商品是否不在免折扣单中
                {
                    // The base discount is applied to RetailPrice, not itemSellPrice, so
                    // RetailPrice 100 with Discount 0.8 gives 80.
                    Plprice = itemObj.RetailPrice * Convert.ToDouble(dt3.Rows[0]["Discount"].ToString());
                }
                else
                {
                    // An item on this promotion's exclusion list yields an empty Id and leaves
                    // Plprice unchanged.
                    return "";
                }
                // Member stacking applies only when the promotion's VipDiscountFlag is '1' and the
                // member's class has PreferentialFlag '1'.
                string VipDiscountFlag = dt3.Rows[0]["VipDiscountFlag"].ToString();
                //取小值
                if ((mainVip != null)
                    && (mainVip.VipClsMode != null)
                    && (itemObj != null)
                    && (VipDiscountFlag == "1"))
                {
                    // 按原先VIP折扣
                    if (mainVip.VipClsMode.PreferentialFlag == "1")//优惠
                    {
                        if (mainVip.VipClsMode.PreferentialType == "1")//折扣
                        {
                            // With PreferentialType '1', the member rate from getNewDiscount
                            // multiplies the promotional price. This needs a positive rate, an
                            // item with POSDiscountFlag '1', and a price still above
                            // MinRetailPrice, and a positive MinRetailPrice acts as a floor. For
                            // example, 80 times 0.9 gives 72, or 75 if MinRetailPrice is 75; a
                            // price of 70 with MinRetailPrice 75 stays 70.
                            double discount = getNewDiscount(mainVip, itemObj);
                            if (VipClsId.Length > 0 && discount > 0 && itemObj.POSDiscountFlag == "1")
                            {

                                if ((Plprice > itemObj.MinRetailPrice))
                                {
                                    if (itemObj.MinRetailPrice > (Plprice * discount) && itemObj.MinRetailPrice > 0)
                                    {
                                        Plprice = itemObj.MinRetailPrice;
                                    }
                                    else
                                    {
                                        Plprice = Plprice * discount;
                                    }
                                }

                            }
                        }
                        else
                        {
                            //统一折扣率
                            if (Convert.ToDouble(dt3.Rows[0]["Discount"].ToString()) > 0)
                            {
                                // Any other preferential type drops the first result and applies
                                // the promotion's Discount to itemSellPrice instead, so a sell
                                // price of 90 at 0.8 gives 72.
                                Plprice = itemSellPrice * Convert.ToDouble(dt3.Rows[0]["Discount"].ToString());
                            }
                        }
                    }
                }

            }
            return r;
        }
        /// <summary>
        /// 判断商品是否在商品免折扣单的商品列表中
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="itemId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public bool IsInOutsideItems(string sheetId, string itemId, string barcode)
        {
            // Counts exclusion rows for this promotion, item and barcode, with SheetId trimmed on
            // both sides. Any exception, including a null sheetId reaching Trim, ends in false, so
            // a failed check never excludes an item.
            string sql;
            bool b;
            try
            {
                sql = "select count(1)  from PromotionOutsideItem where trim(SheetId)=@SheetId and ItemId = @ItemId and Barcode = @Barcode";
                SQLiteParameter[] sp = new SQLiteParameter[]
                {
                    new SQLiteParameter("@SheetId", sheetId.Trim()),
                    new SQLiteParameter("@ItemId", itemId ?? ""),
                    new SQLiteParameter("@Barcode", barcode ?? "")
                };
                b = BaseUtil.VarToInt(SQLiteHelper.ExecuteScalar_Base(sql, sp), 0) > 0;
            }
            catch
            {
                b = false;
            }
            return b;
        }

        /// <summary>
        /// 判断在分店下商品是否在免折扣单的商品
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="itemId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public bool IsInOutsideItemsByBranch(string branchId, string itemId, string barcode)
        {
            // Returns true when any promotion whose BranchId list contains this branch lists the
            // item and barcode as excluded. It does not check that promotion's dates or flags.
            string sql;
            bool b;
            try
            {
                // The WHERE on b.BranchId rejects rows with no matching Promotion, because a NULL
                // BranchId never satisfies LIKE.
                sql = @"SELECT count(1) FROM PromotionOutsideItem a LEFT JOIN Promotion b ON a.SheetId = b.id 
                                                    WHERE b.BranchId like @BranchId AND a.ItemId= @ItemId AND a.Barcode = @Barcode";
                SQLiteParameter[] sp = new SQLiteParameter[]
                {
                    new SQLiteParameter("@BranchId", "%," + branchId.Trim() + ",%"),
                    new SQLiteParameter("@ItemId", itemId ?? ""),
                    new SQLiteParameter("@Barcode", barcode ?? "")
                };
                b = BaseUtil.VarToInt(SQLiteHelper.ExecuteScalar_Base(sql, sp), 0) > 0;
            }
            catch
            {
                // Errors, including a null branchId, are swallowed and reported as not excluded.
                b = false;
            }
            return b;
        }
        /// <summary>
        /// 品类折扣
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="itemObj"></param>
        /// <param name="plprice"></param>
        /// <returns></returns>
        public string GetItemPLcategory(string BranchId, Vip mainVip, Item itemObj, double itemSellPrice, ref  double plprice, ref double LimitedTimes)
        {
            // Returns the Id of the best category-discount promotion (PromotionFun '4') for the
            // item's class, or an empty string. plprice is set the same way as in the brand
            // lookup, and LimitedTimes is read through VarToInt.
            string r = string.Empty;

            // Returns without a query when the cache has no active kind '4'.
            List<DataRow> p = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "4").ToList();//品类折扣
            if (p.Count() == 0)
            {
                return r;
            }
            try
            {

                DateTime now = DateTime.Now;
                // Vipid,BirthDay
                String Birthday = string.Empty;
                String BirthMonth = string.Empty;
                String VipClsId = string.Empty;
                string Vipid = "";
                if ((mainVip != null) && (mainVip.VipClsMode != null))
                {
                    Vipid = mainVip.Id;
                    VipClsId = mainVip.VipClsMode.Id;
                    if ((!String.IsNullOrEmpty(mainVip.Birthday))
                   && (Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0)
                    && (Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                    {
                        Birthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                        BirthMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                    }

                }

                // Categories match by prefix. @ItemClsPath is a comma plus the item's class, and
                // each entry's class becomes the pattern '%,'||class||'%'. For item class "0102",
                // the path ",0102" matches entries "01" and "0102" but not "02". Ordering by class
                // length descending picks the most specific category, then the latest operdate.
                string pmsql = string.Format(@"SELECT  A.Id, B.Discount,A.VipDiscountFlag,A.LimitedTimes  FROM Promotion A
	                                                      LEFT JOIN PromotionEntry B ON A.Id=B.SheetId  AND B.EffectFlag='1'
                                                          WHERE  A.PromotionModel='1' AND PromotionFun='4'	
	                                                        AND " + PublicFliter(VipClsId) + @"	  
	                                                        AND @ItemClsPath like '%,'||RTRIM(b.ItemClsId)||'%'
	                                                        ORDER BY  length(B.ItemClsId) DESC,operdate desc  LIMIT 1   ");
                List<SQLiteParameter> ParaList4 = new List<SQLiteParameter>();
                ParaList4.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));//可用门店
                ParaList4.Add(new SQLiteParameter("@VipClsId", (VipClsId ?? "")));//会员级别
                ParaList4.Add(new SQLiteParameter("@VipId", (Vipid ?? ""))); //用于控制单个会员
                ParaList4.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));//开始时间
                ParaList4.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));//结束时间
                ParaList4.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));//星期
                ParaList4.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
                ParaList4.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));//
                ParaList4.Add(new SQLiteParameter("@Day", now.Day.ToString()));//生日活动
                ParaList4.Add(new SQLiteParameter("@Birthday_Day", Birthday));
                ParaList4.Add(new SQLiteParameter("@Birthday_Month", BirthMonth));
                // A null ItemClsId binds ",", which only an entry whose trimmed class is empty can
                // match.
                ParaList4.Add(new SQLiteParameter("@ItemClsPath", "," + itemObj.ItemClsId));//商品类别

                DataTable dt4 = ExecuteDataTable_Base(pmsql, ParaList4.ToArray());
                if (dt4 != null && dt4.Rows.Count > 0)
                {
                    r = dt4.Rows[0]["Id"].ToString();
                    // LimitedTimes is set before the exclusion check, so it keeps its value even
                    // after an early empty return.
                    LimitedTimes = BaseUtil.VarToInt(dt4.Rows[0]["LimitedTimes"].ToString(), 0);
                    if (!IsInOutsideItems(r, itemObj.Id.Trim(), itemObj.BarCode.Trim()))//判断商品是否不在免折扣单中
                    {
                        // 乘以折扣率
                        plprice = itemObj.RetailPrice * Convert.ToDouble(dt4.Rows[0]["Discount"].ToString());
                    }
                    else
                    {
                        // An excluded item returns an empty Id and leaves plprice unchanged.
                        return "";
                    }
                    // 会员折扣       
                    string VipDiscountFlag = dt4.Rows[0]["VipDiscountFlag"].ToString();

                    //取小值
                    if ((mainVip != null)
                        && (mainVip.VipClsMode != null)
                        && (itemObj != null)
                        && (VipDiscountFlag == "1"))
                    {
                        // 按原先VIP折扣
                        if (mainVip.VipClsMode.PreferentialFlag == "1")//优惠
                        {
                            if (mainVip.VipClsMode.PreferentialType == "1")//折扣
                            {
                                // Uses the same member-stacking rule and MinRetailPrice floor as
                                // the brand lookup, applied to the category price.
                                double discount = getNewDiscount(mainVip, itemObj);
                                if (VipClsId.Length > 0 && discount > 0 && itemObj.POSDiscountFlag == "1")
                                {

                                    if ((plprice > itemObj.MinRetailPrice))
                                    {
                                        if (itemObj.MinRetailPrice > (plprice * discount) && itemObj.MinRetailPrice > 0)
                                        {
                                            plprice = itemObj.MinRetailPrice;
                                        }
                                        else
                                        {
                                            plprice = plprice * discount;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                //统一折扣率
                                if (Convert.ToDouble(dt4.Rows[0]["Discount"].ToString()) > 0)
                                {
                                    // Non-discount preferential types recompute the price as
                                    // itemSellPrice times the category Discount, when that
                                    // Discount is positive.
                                    plprice = itemSellPrice * Convert.ToDouble(dt4.Rows[0]["Discount"].ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return r;
        }

        /// <summary>
        /// 经典优惠(会员特价活动，消费满额)
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="mainVip"></param>
        /// <param name="itemObj"></param>
        /// <param name="itemSellPrice"></param>
        /// <param name="itemPrice"></param>
        /// <param name="vipLimitedTimes"></param>
        /// <returns></returns>
        public string GetItemPC(string BranchId, Vip mainVip, Item itemObj, double itemSellPrice, ref double itemPrice, ref double vipLimitedTimes)
        {
            // Handles promotion kinds '2' and '7' in one query and returns the Id of the best row
            // the sold quantity reaches, or an empty string.
            string r = string.Empty;

            // Returns without a query unless the cache holds an active kind '2' or '7'.
            List<DataRow> p = promotionWayDt.AsEnumerable().Where(a => a["PromotionFun"].ToString() == "2" || a["PromotionFun"].ToString() == "7").ToList();//会员特价，消费满额
            if (p.Count() == 0)
            {
                return r;
            }

            DateTime now = DateTime.Now;
            // Vipid,BirthDay

            String VipClsId = string.Empty;
            String Birthday = string.Empty;
            String BirthMonth = string.Empty;
            String Vipid = "";
            if ((mainVip != null) && (mainVip.VipClsMode != null))
            {
                Vipid = mainVip.Id;
                VipClsId = mainVip.VipClsMode.Id;
                if ((!String.IsNullOrEmpty(mainVip.Birthday))
                   && (Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0)
                    && (Convert.ToDateTime(mainVip.Birthday).CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0))
                {
                    Birthday = Convert.ToDateTime(mainVip.Birthday).ToString("MM-dd");
                    BirthMonth = Convert.ToDateTime(mainVip.Birthday).ToString("MM");
                }

            }

            // Unlike the other lookups this query has no LIMIT. All rows are read, ordered by
            // ThresholdQty and then operdate ascending, so the loop below can keep the last
            // threshold reached.
            string pmsql = string.Format(@"SELECT  A.Id,B.PromotionFlag
                                                        ,B.Discount
                                                        ,B.PromotionPrice
                                                        ,B.ThresholdQty
                                                        ,A.VipDiscountFlag   
                                                        ,A.LimitedTimes
                                                        FROM Promotion A
	                                                      LEFT JOIN PromotionEntry B ON A.Id=B.SheetId AND B.EffectFlag='1'
                              WHERE  ((A.PromotionModel='1' AND PromotionFun='2') OR (A.PromotionModel='2' AND PromotionFun='7')	)		
	                                                       AND " + PublicFliter(VipClsId) + @"	 
	                                                        AND B.ItemId=@itemId  and B.Barcode = @Barcode
	                                                        ORDER BY  B.ThresholdQty,operdate asc   ");
            List<SQLiteParameter> ParaList2 = new List<SQLiteParameter>();
            ParaList2.Add(new SQLiteParameter("@BrandId", "%," + BranchId + ",%"));//可用门店
            ParaList2.Add(new SQLiteParameter("@VipClsId", (VipClsId ?? "")));//会员级别
            ParaList2.Add(new SQLiteParameter("@VipId", (Vipid ?? ""))); //用于控制单个会员
            ParaList2.Add(new SQLiteParameter("@BeginDate", now.ToString("yyyy-MM-dd")));//开始时间
            ParaList2.Add(new SQLiteParameter("@EndDate", now.ToString("yyyy-MM-dd")));//结束时间
            ParaList2.Add(new SQLiteParameter("@WeekDay", ((int)now.DayOfWeek).ToString("d")));//星期
            ParaList2.Add(new SQLiteParameter("@BeginTime", now.ToString("HHmm")));
            ParaList2.Add(new SQLiteParameter("@EndTime", now.ToString("HHmm")));//
            ParaList2.Add(new SQLiteParameter("@Day", now.Day.ToString()));//生日活动
            ParaList2.Add(new SQLiteParameter("@itemId", itemObj.Id));
            ParaList2.Add(new SQLiteParameter("@Birthday_Day", Birthday));
            ParaList2.Add(new SQLiteParameter("@Birthday_Month", BirthMonth));
            ParaList2.Add(new SQLiteParameter("@Barcode", itemObj.BarCode));

            DataTable dt2 = ExecuteDataTable_Base(pmsql, ParaList2.ToArray());
            if (dt2 != null)
            {
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    // Each row whose ThresholdQty is at most the absolute quantity overwrites
                    // every output, so the last qualifying row wins. Thresholds 1, 3 and 5 with a
                    // quantity of 4 (or -4) leave the row with threshold 3. Each overwrite starts
                    // again from that row's own price, so no member discount carries over between
                    // rows.
                    if (Convert.ToDouble(dt2.Rows[i]["ThresholdQty"]) <= Math.Abs(itemObj.ItemQty))
                    {
                        r = dt2.Rows[i]["Id"].ToString();
                        string PromotionFlag = dt2.Rows[i]["PromotionFlag"].ToString();
                        string Discount = dt2.Rows[i]["Discount"].ToString();//买X送X或 折扣
                        string xAs = dt2.Rows[i]["PromotionPrice"].ToString();//特价
                        string VipDiscountFlag = dt2.Rows[i]["VipDiscountFlag"].ToString();//会员折扣
                        itemPrice = Convert.ToDouble(xAs);
                        vipLimitedTimes = BaseUtil.VarToFloat(dt2.Rows[i]["LimitedTimes"]);
                        // 折扣
                        if (PromotionFlag == "1")
                        {
                            // PromotionFlag '1' turns the row into a discount on RetailPrice, so
                            // 50 at 0.9 gives 45.
                            itemPrice = itemObj.RetailPrice * Convert.ToDouble(Discount);
                        }

                        //取小值
                        if ((mainVip != null)
                            && (mainVip.VipClsMode != null)
                            && (itemObj != null)
                            && (VipDiscountFlag == "1"))
                        {
                            // 按原先VIP折扣
                            if (mainVip.VipClsMode.PreferentialFlag == "1")//优惠
                            {
                                if (mainVip.VipClsMode.PreferentialType == "1")//折扣
                                {
                                    // The member rate and MinRetailPrice floor follow the same
                                    // rule as in the brand and category lookups.
                                    double discount = getNewDiscount(mainVip, itemObj);
                                    if (VipClsId.Length > 0 && discount > 0 && itemObj.POSDiscountFlag == "1")
                                    {

                                        if ((itemPrice > itemObj.MinRetailPrice))
                                        {
                                            if (itemObj.MinRetailPrice > (itemPrice * discount) && itemObj.MinRetailPrice > 0)
                                            {
                                                itemPrice = itemObj.MinRetailPrice;
                                            }
                                            else
                                            {
                                                itemPrice = itemPrice * discount;
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    //统一折扣率
                                    if (Convert.ToDouble(Discount) > 0)
                                    {
                                        // Otherwise the row's Discount, when positive, is applied
                                        // to itemSellPrice and replaces the price computed above.
                                        itemPrice = itemSellPrice * Convert.ToDouble(Discount);
                                    }
                                }
                            }
                        }

                    }
                }

            }
            // The result is empty when no row met its threshold, and the ref outputs then keep the
            // caller's values.
            return r;
        }

    }
}
