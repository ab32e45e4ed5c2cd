/*
 * Works out the points multiplier for a VIP member's purchase from rules in the
 * VipMultipleIntegral table. The rules are kept in a static cache. GetList reloads the cache when
 * RefFlag is set and filters it by branch and VIP class. GetMultipleIntegralList matches the rules
 * against the trade time and birthday, takes one multiplier per rule type, and returns the
 * largest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    public class VipMultipleIntegralDao : SQLiteHelper
    {
        /// <summary>
        /// 缓存生日积分表中的记录
        /// </summary>
        static List<VipMultipleIntegral> cacheVipMultipleIntegral;
        /// <summary>
        /// 是否刷新
        /// </summary>
        public static bool RefFlag = false;

        public VipMultipleIntegralDao()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// 设置缓存生日积分数据
        /// </summary>
        public void SetCacheVipMultipleIntegral()
        {
            List<VipMultipleIntegral> list = new List<VipMultipleIntegral>();
            string sql = @"Select FlowId,Type,BeginTime,EndTime,BeginDate,EndDate,WeekdayStr,Monthday,IntegralMulti,BranchId,VipClsId 
                             From VipMultipleIntegral order by BranchId; ";
            using (IDataReader dr = ExecuteReader_Base(sql))
            {
                while (dr.Read())
                {
                    VipMultipleIntegral model = new VipMultipleIntegral();
                    model.FlowId = GetDouble(dr["FlowId"]);
                    model.Type = GetString(dr["Type"]);
                    model.BeginTime = GetString(dr["BeginTime"]);
                    model.EndTime = GetString(dr["EndTime"]);
                    model.BeginDate = GetDateTime(dr["BeginDate"]);
                    model.EndDate = GetDateTime(dr["EndDate"]);
                    model.WeekdayStr = GetString(dr["WeekdayStr"]);
                    model.Monthday = GetString(dr["Monthday"]);
                    model.IntegralMulti = GetDouble(dr["IntegralMulti"]);
                    model.BranchId = GetString(dr["BranchId"]);
                    model.VipClsId = GetString(dr["VipClsId"]);
                    list.Add(model);
                }
            }
            // The cache is swapped in only after all rows are read. Rows are ordered by BranchId.
            cacheVipMultipleIntegral = list;
        }

        /// <summary>
        /// 获取对应的数据的数据的集合
        /// </summary>
        /// <returns></returns>
        List<VipMultipleIntegral> GetList(string branchId, string vipClsId)
        {
            //判断缓存数据是否为空，为空或是被改变  刷新缓存
            if (cacheVipMultipleIntegral == null || RefFlag)
            {
                SetCacheVipMultipleIntegral();
                RefFlag = false;
            }
            // An empty BranchId or VipClsId on a rule acts as a wildcard that matches any branch
            // or class.
            return cacheVipMultipleIntegral
                        .Where(x => string.IsNullOrEmpty(x.BranchId) || x.BranchId == branchId)
                        .Where(x => string.IsNullOrEmpty(x.VipClsId) || x.VipClsId == vipClsId).ToList();
        }

        /// <summary>
        /// 获取点单时间是一周的第几天
        /// </summary>
        /// <param name="OperDate"></param>
        /// <returns></returns>
        public int GetDayOfWeek(DateTime OperDate)
        {
            // DayOfWeek has Sunday as 0, so it is moved to 7. Days then run from Monday 1 to
            // Sunday 7 and are used as 1-based positions in WeekdayStr.
            int DayOfWeek = (int)OperDate.DayOfWeek;
            if (DayOfWeek == 0)
            {
                DayOfWeek = 7;
            }
            return DayOfWeek;
        }

        /// <summary>
        /// 获取该会员去某分店消费，需要交易积分的倍数，可以能有多条符合要求的积分规则，以倍数大的为准
        /// </summary>
        /// <param name="OperDate">交易时间</param>
        /// <param name="branchId"></param>
        /// <param name="VipBirthday">会员生日</param>
        /// <param name="vipClsId">会员分类</param>
        /// <returns></returns>
        public double GetMultipleIntegralList(string OperDate, string branchId, string VipBirthday, string vipClsId)
        {
            // OperDate must parse with DateTime.Parse; otherwise this throws. The time is compared
            // as the number hour*100+minute, so 14:35 becomes 1435.
            DateTime tradeTime = DateTime.Parse(OperDate);

            //点单时间
            int operTime = tradeTime.Hour * 100 + tradeTime.Minute;
            //点单时间是一周的第几天
            int operWeekDay = GetDayOfWeek(tradeTime);
            //生日日期
            DateTime birthday;
            // An unparseable birthday leaves DateTime.MinValue, which the birthday check below
            // excludes.
            DateTime.TryParse(VipBirthday, out birthday);
            //点单日期是几号
            string monthday = tradeTime.Day.ToString();

            List<VipMultipleIntegral> cache = GetList(branchId, vipClsId);
            List<VipMultipleIntegral> list = new List<VipMultipleIntegral>();

            //时段倍数
            list.AddRange(cache.Where(x => x.Type == "DB")
                                .Where(x => int.Parse(x.BeginTime.Replace(":", "")) <= operTime)
                                .Where(x => int.Parse(x.EndTime.Replace(":", "")) >= operTime));

            //日期倍数
            list.AddRange(cache.Where(x => x.Type == "DA")
                                .Where(x => x.BeginDate.Date.CompareTo(tradeTime.Date) <= 0)
                                .Where(x => x.EndDate.Date.CompareTo(tradeTime.Date) >= 0)
                                .Where(x => x.WeekdayStr.Substring(operWeekDay - 1, 1) == "1"));

            //生日倍数
            //生日为1900年，为系统未设则不计算倍数  （未能解析的生日为公元1年，同样不计算）
            if (birthday.CompareTo(DateTime.Parse("0001-1-1 0:00:00")) != 0 && birthday.CompareTo(DateTime.Parse("1900-01-01 00:00:00")) != 0)
            {
                //生日当天倍数
                if (tradeTime.Day == birthday.Day && tradeTime.Month == birthday.Month)
                {
                    // On the birthday itself both DF and DG rules can apply, and the larger one
                    // wins later.
                    list.AddRange(cache.Where(x => x.Type == "DF"));
                }
                //生日当月倍数
                if (tradeTime.Month == birthday.Month)
                {
                    list.AddRange(cache.Where(x => x.Type == "DG"));
                }
            }

            //星期倍数
            list.AddRange(cache.Where(x => x.Type == "DC")
                                .Where(x => x.WeekdayStr.Substring(operWeekDay - 1, 1) == "1"));
            //月份倍数
            list.AddRange(cache.Where(x => x.Type == "DD")
                                .Where(x => x.Monthday == monthday));

            // After filtering, BranchId is either empty or equal to branchId. Sorting it in
            // descending order therefore puts branch-specific rules first within each type. Then
            // the highest multiplier across types is taken. For example, DB branch 2 and DB
            // generic 3 with DC 1.5 gives 2.
            if (list.Count() > 0)
            {
                //实际倍数处理：
                //按类型分组，一组里面优先取指定分店的倍数（因为时段、日期、星期、月份倍数只能选一种） 
                //最大生日比较，如果当日生日倍数都有，则取当天大的倍数，如果当日为不是生日日期，只有一种倍数
                //倍数在各种类型里选最大的倍数（因为四种类型倍数是同时符合要求的，只要最大为准）
                //按类型分组
                var p_otherMul = list.GroupBy(x => x.Type)
                                     //每种类型优先取指定分店的倍数
                                     .Select(x => new
                                     {
                                         Type = x.Key,
                                         FlowId = x.OrderByDescending(y => y.BranchId).FirstOrDefault().IntegralMulti
                                     })
                                     //倍数最大的放到第一位
                                     .OrderByDescending(x => x.FlowId).FirstOrDefault().FlowId;
                return p_otherMul;
            }
            else
                return 0;
        }
    }
}
