/*
 * Serves the page for multi-time integral (points multiplier) settings. A GET returns the
 * organization's global integral switches and five lists of multiplier rules, and a POST validates
 * and stores an edited set. Saving runs OnValidate first, which checks each rule list in a fixed
 * order and stops at the first problem, returning its message with Status 0. Only when Status
 * comes back as 1 are the birthday, holiday, time-period, weekly and monthly lists merged, the
 * stored rules cleared, and each rule inserted and logged inside one transaction. TimeCompare
 * supports the overlap check for time-period rules, and InsertMultipleIntegralLog writes one
 * system log row per saved rule.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.Vip;
using PelmeRa.Model.Vip;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel.Vip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Data;
using System.Transactions;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Vip
{
    public class IntegralSettingMultiTimeController : BasePageController
    {
        /// <summary>
        /// Overrides the base page controller's function id with a fixed code for this page.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0661";
        }

        [HttpGet]
        public object GetLoadData()
        {
            // Bundles the global switches and the five rule lists into one anonymous object so the
            // page loads in a single request; each list comes from its own VipBaseIntegralBiz
            // query.
            return new
            {
                SetData = GetBaseSysSetting(),                          //全局设置
                Birthday = EntityBiz<VipBaseIntegralBiz, VipBaseIntegral>.Proxy.ListBirthday(), //生日设置
                Time = EntityBiz<VipBaseIntegralBiz, VipBaseIntegral>.Proxy.ListAll(),        //时间段设置
                VipDayOfWeek = EntityBiz<VipBaseIntegralBiz, VipBaseIntegral>.Proxy.ListAll2(), //会员日(周)设置
                VipDayOfMonth = EntityBiz<VipBaseIntegralBiz, VipBaseIntegral>.Proxy.ListAll3(), //会员日(月)设置
                Holiday = EntityBiz<VipBaseIntegralBiz, VipBaseIntegral>.Proxy.ListAll4()       //节假日设置
            };
        }

        /// <summary>
        /// Reads each setting by key for the current user's organization (user.OrganNo). A key with
        /// no stored row leaves the view-model default in place. The four Vip_Integral_* switches
        /// become true only when the stored value is exactly "1", so "0", "true" or blank all read
        /// as false. Retail_IntegralChangeCash_Flag is copied as the raw string, and the remaining
        /// three numeric settings go through BaseUtil.VarToFloat.
        /// </summary>
        public ViewIntegralSetting GetBaseSysSetting()
        {
            var sys = new ViewIntegralSetting();
            // One variable is reused for every lookup; each assignment replaces it before its null
            // check.
            SysSetting s = null;

            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Integral_GiftCertificate", user.OrganNo);  //赠送优惠券
            if (s != null)
            {
                sys.Vip_Integral_GiftCertificate = s.Value=="1";
            }

            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Integral_PromotionItem", user.OrganNo);     //赠送促销商品
            if (s != null)
            {
                sys.Vip_Integral_PromotionItem = s.Value == "1";
            }

            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Integral_Integer", user.OrganNo);          //按整数赠送积分
            if (s != null)
            {
                sys.Vip_Integral_Integer = s.Value == "1";
            }

            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Integral_ChangePrice", user.OrganNo);      //积分可变现
            if (s != null)
            {
                sys.Vip_Integral_ChangePrice = s.Value == "1";
            }

            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_IntegralChangeCash_Flag", user.OrganNo);      //积分抵现
            if (s != null)
            {
                sys.Retail_IntegralChangeCash_Flag = s.Value;
            }

            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_IntegralChangeCash_Limit", user.OrganNo);      //积分取整系数
            if (s != null)
            {
                sys.Retail_IntegralChangeCash_Limit = BaseUtil.VarToFloat(s.Value);
            }

            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_IntegralChangeCash_Modulus", user.OrganNo);      //积分转换系数
            if (s != null)
            {
                sys.Retail_IntegralChangeCash_Modulus = BaseUtil.VarToFloat(s.Value);
            }

            s = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_Intergral_ToBalance", user.OrganNo);      //积分转余额
            if (s != null)
            {
                sys.Vip_Intergral_ToBalance = BaseUtil.VarToFloat(s.Value);
            }

            return sys;
        }

        [AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(ViewIntegralSetting entity)
        {
            // Validation must pass first; its ObjResult is reused as the return value so a failure
            // message reaches the caller unchanged.
            ObjResult result = OnValidate(entity);

            if (result.Status != 1)
            {
                return result;
            }

            result.Status = 0;

            GetBaseSysSetting();

            // ---------------------------保存多倍积分设置-----------------------------
            var multipleIntegrals = new List<VipMultipleIntegral>();
            // All five lists go into one collection so a single loop inserts and logs every rule
            // kind against the freshly cleared table.
            multipleIntegrals.AddRange(entity.IntegralBirthdayList);
            multipleIntegrals.AddRange(entity.IntegralHolidayList);
            multipleIntegrals.AddRange(entity.IntegralPartTimeList);
            multipleIntegrals.AddRange(entity.IntegralVipDayOfWeekList);
            multipleIntegrals.AddRange(entity.IntegralVipDayOfMonthList);

            try
            {
                // Clears the stored rules and inserts the new set in one TransactionScope.
                // scope.Complete runs only after every insert and log row, so an exception
                // part-way leaves the scope uncommitted. Work that enlisted in the scope is then
                // rolled back rather than left as a half-cleared table.
                using (var scope = new TransactionScope())
                {
                // The table is emptied first, so a submission with all five lists empty saves no
                // rules at all.
                EntityBiz<VipMultipleIntegralBiz, VipMultipleIntegral>.Proxy.TrunCateVipMultipleIntegral();
                foreach (VipMultipleIntegral m in multipleIntegrals)
                {
                    EntityBiz<VipMultipleIntegralBiz, VipMultipleIntegral>.Proxy.Insert(m);
                    // Each rule gets its own log row, written in the same scope as the insert.
                    InsertMultipleIntegralLog(m.Type, m.BeginTime, m.EndTime, m.BeginDate, m.EndDate, m.WeekdayStr, m.Monthday, m.IntegralMulti, m.BranchId);
                }
                scope.Complete();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Status moves to 1 only after the transaction completes; exceptions propagate out of
            // the method instead.
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Returns Status 0 with Msg set at the first failed check, or Status 1 with no message
        /// when every list passes. Each list must be non-null, since .Count is read on all five.
        /// </summary>
        protected ObjResult OnValidate(ViewIntegralSetting entity)
        {
            var result = new ObjResult();
            result.Status = 0;
            if (entity.IntegralBirthdayList.Count > 0)
            {
                // A multiplier must be non-blank and convert to a number above 0; "0.5" passes
                // while "0" or "-2" fail.
                if (entity.IntegralBirthdayList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralMulti) || BaseUtil.VarToFloat(p.IntegralMulti) <= 0))
                {
                    result.Msg = "会员生日多倍积分规则，积分倍数必须大于0";
                    return result;
                }
                // Duplicates are found by comparing the row count with the count of distinct
                // (BranchId, Type) pairs. Anonymous types compare by value, so two rows for branch
                // "001" with the same Type give 2 > 1 and are rejected.
                if (entity.IntegralBirthdayList.Count > entity.IntegralBirthdayList.Select(x => new { x.BranchId, x.Type }).Distinct().Count())
                {
                    result.Msg = "会员生日多倍积分规则，机构不能重复设置。";
                    return result;
                }
            }
            if (entity.IntegralHolidayList.Count > 0)
            {
                // DateTime.MinValue marks a date that was not filled in.
                if (entity.IntegralHolidayList.Exists(p => p.BeginDate == DateTime.MinValue || p.EndDate == DateTime.MinValue))
                {
                    result.Msg = "节假日多倍积分规则,开始日期和结束日期不能为空。";
                    return result;
                }
                if (entity.IntegralHolidayList.Exists(p => BaseUtil.VarToDate(p.BeginDate) > BaseUtil.VarToDate(p.EndDate)))
                {
                    result.Msg = "时间段多倍积分规则,开始时间不能大于结束时间。";
                    return result;
                }
                // WeekdayStr holds 0/1 flags per weekday (the log text reads 0 as not selected and
                // 1 as selected), so a string without any "1" selects no day.
                if (entity.IntegralHolidayList.Exists(p => p.WeekdayStr.Contains("1") == false))
                {
                    result.Msg = "节假日多倍积分规则,设置的周几至少选中一个值。";
                    return result;
                }
                if (entity.IntegralHolidayList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralMulti) || BaseUtil.VarToFloat(p.IntegralMulti) <= 0))
                {
                    result.Msg = "节假日多倍积分规则，积分倍数必须大于0";
                    return result;
                }
    
                // Holiday rows count as duplicates only when type, branch, VIP class, both dates
                // and the weekday flags all match; rows that differ in any one of these are
                // allowed.
                if (entity.IntegralHolidayList.Count > entity.IntegralHolidayList.Select(x => new { x.Type, x.BranchId, x.VipClsId, x.BeginDate, x.EndDate, x.WeekdayStr }).Distinct().Count())
                {
                    result.Msg = "节假日多倍积分规则不能重复设置。";
                    return result;
                }
   
            }
            if (entity.IntegralPartTimeList.Count > 0)
            {
                if (entity.IntegralPartTimeList.Exists(p => string.IsNullOrWhiteSpace(p.BeginTime) || string.IsNullOrWhiteSpace(p.EndTime)))
                {
                    result.Msg = "时间段多倍积分规则,开始时间和结束时间不能为空。";
                    return result;
                }
                if (entity.IntegralPartTimeList.Exists(p => BaseUtil.VarToDate(p.BeginTime) > BaseUtil.VarToDate(p.EndTime)))
                {
                    result.Msg = "时间段多倍积分规则,开始时间不能大于结束时间。";
                    return result;
                }
                if (entity.IntegralPartTimeList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralMulti) || BaseUtil.VarToFloat(p.IntegralMulti) <= 0))
                {
                    result.Msg = "时间段多倍积分规则，积分倍数必须大于0";
                    return result;
                }

                #region 时间段不能重叠
                // Compares every pair of time-period rules for the same branch and stops at the
                // first overlapping pair. Each pair is visited in both orders, and an entry is not
                // compared with itself.
                string Message = "";
                Boolean flagTime = true;
                foreach (var o in entity.IntegralPartTimeList)
                {
                    foreach (var o1 in entity.IntegralPartTimeList)        //遍历数组
                    {
                        if (o != o1 && o.BranchId == o1.BranchId && TimeCompare(o.BeginTime, o.EndTime, o1.BeginTime, o1.EndTime) == false)  //判断时间段是否有重叠
                        {
                            Message = Message + "时间段多倍积分规则，机构不能重复设置";
                            flagTime = false;
                            break;
                        }
                    }
                    if (flagTime == false)
                    {
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(Message))
                {
                    result.Msg = Message;
                    return result;
                }
                #endregion

            }
            if (entity.IntegralVipDayOfWeekList.Count > 0)
            {
                if (entity.IntegralVipDayOfWeekList.Exists(p => p.WeekdayStr.Contains("1") == false))
                {
                    result.Msg = "会员日(周)多倍积分规则，设置的周几至少选中一个值。";
                    return result;
                }
                if (entity.IntegralVipDayOfWeekList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralMulti) || BaseUtil.VarToFloat(p.IntegralMulti) <= 0))
                {
                    result.Msg = "会员日(周)多倍积分规则，积分倍数必须大于0";
                    return result;
                }
                // Weekly rules are grouped by branch and weekday-flag string; any group with more
                // than one row means two rows for one branch carry identical flags.
                if (entity.IntegralVipDayOfWeekList.GroupBy(x => new { x.BranchId, x.WeekdayStr }).Any(x => x.Count() > 1))
                {
                    result.Msg = "会员日(周)多倍积分规则，不能重复设置。";
                    return result;
                }
            }
            if (entity.IntegralVipDayOfMonthList.Count > 0)
            {

                if (entity.IntegralVipDayOfMonthList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralMulti) || BaseUtil.VarToFloat(p.IntegralMulti) <= 0))
                {
                    result.Msg = "会员日(月)多倍积分规则，积分倍数必须大于0";
                    return result;
                }
                // A month day must be present; the value is kept as a string.
                if (entity.IntegralVipDayOfMonthList.Exists(p => string.IsNullOrWhiteSpace(p.Monthday)))
                {
                    result.Msg = "会员日(月)多倍积分规则，几号必须在1到31之间。";
                    return result;
                }

                if (entity.IntegralVipDayOfMonthList.Count()>0)
                {
                    // Monthly rules count as duplicates only when branch, multiplier and day all
                    // match.
                    if (entity.IntegralVipDayOfMonthList.GroupBy(x => new { x.BranchId, x.IntegralMulti, x.Monthday }).Where(x => x.Count() > 1).Count() > 0)
                    {
                        result.Msg = "会员日(月)多倍积分规则，不能重复设置。";
                        return result;
                    }
                }
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Returns false when the two ranges overlap and true when they are apart. Both ranges are
        /// anchored to today's date so the time strings become comparable DateTime values;
        /// Convert.ToDateTime throws on text it cannot parse. For example, 09:00–11:00 against
        /// 10:00–12:00 gives begin1 &lt;= begin2 and end1 &gt;= begin2, so the result is false.
        /// 09:00–10:00 against 10:00–11:00 also counts as an overlap because the bounds are
        /// inclusive.
        /// </summary>
        private bool TimeCompare(string begin1, string end1, string begin2, string end2)
        {
            var part = DateTime.Now.ToString("yyyy-MM-dd");
            var begin1Time = Convert.ToDateTime(part + " " + begin1);
            var end1Time = Convert.ToDateTime(part + " " + end1);
            var begin2Time = Convert.ToDateTime(part + " " + begin2);
            var end2Time = Convert.ToDateTime(part + " " + end2);

            if ((begin1Time <= begin2Time && end1Time >= begin2Time) || (begin1Time >= begin2Time && begin1Time <= end2Time))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Builds a SysLog for one saved rule from the session user and a description chosen by the
        /// rule's Type.
        /// </summary>
        private void InsertMultipleIntegralLog(string Type, string BeginTime, string EndTime, DateTime BeginDate, DateTime EndDate, string WeekdayStr, string Monthday, string IntegralMulti, string BranchId)
        {
            SysLog log = new SysLog();
            // Missing session values are stored as the literal text "null" rather than as a null
            // field.
            log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            log.LogType = "0";
            log.FuncName = "多倍积分规则";
            // An empty BranchId is written as "所有类别" in the description.
            var branch = BranchId == "" ? "所有类别" : BranchId;
            // The operation time is stored as text with millisecond precision.
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // The description depends on the rule's Type code. A code outside DA, DB, DC, DD, DF
            // and DG leaves Description unset, but the row is still inserted.
            if (Type == "DA")
            {
                log.Description = "机构:" + branch + ",类型：节假日 ，开始时间：" + BeginDate.ToString() + ",结束时间:" + EndDate.ToString() + ",选择周一至周七:" + WeekdayStr + " -- 0:不选，1：勾选 ,积分倍数:" + IntegralMulti + "保存时间：" + DateTime.Now.ToString();
            }
            else if (Type == "DB")
            {
                log.Description = "机构:" + branch + ",类型：时间段 ，开始时间段：" + BeginTime + "，结束时间段：" + EndTime + ",积分倍数:" + IntegralMulti + ",保存时间：" + DateTime.Now.ToString();
            }
            else if (Type == "DD")
            {
                log.Description = "机构:" + branch + ",类型：会员月 ,几日:" + Monthday + ",积分倍数:" + IntegralMulti + ",保存时间：" + DateTime.Now.ToString();
            }
            else if (Type == "DC")
            {
                log.Description = "机构:" + branch + ",类型：节假日 ,选择周一至周七:" + WeekdayStr + " -- 0:不选，1：勾选 ,积分倍数:" + IntegralMulti + ",保存时间：" + DateTime.Now.ToString();
            }
            else if (Type == "DF")
            {
                log.Description = "机构:" + branch + ",类型：会员生日 ,会员当天消费积分倍数:" + IntegralMulti + ",保存时间：" + DateTime.Now.ToString();
            }
            else if (Type == "DG")
            {
                log.Description = "机构:" + branch + ",类型：会员生日 ,会员当月消费积分倍数:" + IntegralMulti + ",保存时间：" + DateTime.Now.ToString();
            }

            EntityBiz<SysLogBiz, SysLog>.Proxy.Insert(log);
        }
    }
}
