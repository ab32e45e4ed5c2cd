/*
 * Handles the points-reset plan sheet by overriding the hooks of the base sheet controller. It
 * turns the list page's JSON query into a SQL WHERE fragment and supplies dropdown data for the
 * list and edit pages. It fills defaults on a new plan, derives display labels and class or group
 * names when a plan loads, and checks a plan before saving. Approve and stop go through the plan
 * business layer. Validation and approval also add a warning to the result when the business
 * layer's service check returns nothing or throws.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;


namespace PelmeRa.Web.Controllers.Vip
{
    public class IntegralResetPlanController : SheetPageController<IntegralResetPlan>
    {
        //Type基于IntegralChange表，要根据业务定义一套标识，因此定义为VA，
        public static string SheetType = "VA";
        protected override string GetFuncId()
        {
            return "0612";
        }

        /// <summary>
        /// Every clause is appended as " and ...", so the fragment starts with "1=1" to stay valid.
        /// A null query returns only the base condition, with no date range.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            String sqlFilter = " 1=1  and a.Id <> 'S403' ";
            if (obj != null)
            {
                String OperDateFrom = "";
                String OperDateTo = "";
                // Each key matches at most one branch. The two date keys are only collected here
                // and applied once after the loop, so their position in the JSON does not matter.
                foreach (var item in (JObject)obj)
                {
                    if (item.Key == "OperDateFrom")
                    {
                        OperDateFrom = item.Value + "";
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        OperDateTo = item.Value + "";
                    }
                    else if (item.Key == "MessageWay")
                    {
                        var messageWay = BaseUtil.VarToStr(item.Value);
                        // Each selectable value maps to a fixed list of stored codes. For example,
                        // "1" appends "in(1,3,6)". Any other value adds no condition.
                        switch (messageWay)
                        {
                            case "0":
                                sqlFilter += " and a.MessageWay in(0,3,4,6)";
                                break;
                            case "1":
                                sqlFilter += " and a.MessageWay in(1,3,6)";
                                break;
                            case "2":
                                sqlFilter += " and a.MessageWay in(2,4,5,6)";
                                break;
                            default:
                                break;
                        }
                    }
                    else if (item.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "EffectFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.EffectFlag", BaseUtil.VarToStr(item.Value));
                    }
                    else if (Regex.IsMatch(item.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                    }
                }
                // Missing bounds default to 2000-01-01 and today plus ten years. Both bounds are
                // cut to yyyy-MM-dd, so the time of day is dropped before AndQSmallDate compares
                // operDate.
                DateTime DateFrom = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
                DateTime DateTo = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", DateFrom.ToString("yyyy-MM-dd"), DateTo.ToString("yyyy-MM-dd"));
            }
            return sqlFilter;
        }

        protected override Object OnLoadListPage()
        {
            return new
            {
                beginDate = user.SheetQueryDaysBegin,
                endDate = user.SheetQueryDaysEnd,
                messageWays = DataBiz<DictBiz>.Proxy.ListMessageWay()
            };
        }

        [HttpPost]
        public Object CanAdd()
        {
            ObjResult objRet = new ObjResult();
            // A non-empty result from IsExistsValidPlan blocks adding: the result has Status 0 and
            // a message. Otherwise Status is 1.
            if (!BaseUtil.IsEmpty(EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.IsExistsValidPlan()))
            {
                objRet.Status = 0;
                objRet.Msg = "已存在有效的积分清零计划，无法新增。";
                return objRet;
            }
            objRet.Status = 1;
            return objRet;
        }
        protected override Object OnLoadPage(IntegralResetPlan entity)
        {
            return new
            {
                MessageWays = DataBiz<DictBiz>.Proxy.ListMessageWay(),
                VipFlags = DataBiz<DictBiz>.Proxy.ListVipFlag(),
            };
        }
        /// <summary>
        /// A new plan is not yet effective, uses a one-day count and promotion scope "1", and gets
        /// a message template whose bracketed placeholders are kept as typed.
        /// </summary>
        protected override void OnNewEntity(IntegralResetPlan entity)
        {
            entity.EffectFlag = false;
            entity.SendTime = "10:00";
            entity.SendRateFlag = "0";
            entity.MsgContent = "尊敬的会员，您的积分将在xxxx年xx月xx日进行积分清零，您的卡号为：[会员卡号]，截止到[当前时间]您的可用积分[可用积分]分，详细请咨询客服中心电话400-***-****，谢谢！";
            entity.Days = 1;
            entity.PromotionFlag = "1";
        }
        protected override void OnLoadEntity(IntegralResetPlan entity)
        {
            // Approval forces EffectFlag to true. An approved plan with CancelOper set gets the
            // stopped label, any other approved plan gets the effective label, and an unapproved
            // plan keeps the not-effective label.
            if (entity.ApproveFlag)
            {
                entity.EffectFlag = true;
            }
            var effectFlagName = "未生效";
            if (entity.ApproveFlag)
            {
                if (!string.IsNullOrEmpty(entity.CancelOper))
                {
                    effectFlagName = "已终止";
                }
                else if (entity.EffectFlag)
                {
                    effectFlagName = "已生效";
                }
            }
            entity.EffectFlagName = effectFlagName;

            #region 指定会员类别
            string vstrVal = "";
            entity.VipClsName = "";
            // Scope "2" stores class ids as a semicolon list. Each non-empty id is loaded and its
            // Name is joined with ';', and then the last character is cut off. For example, "A;B;"
            // becomes "NameA;NameB".
            if (entity.PromotionFlag == "2")
            {
                if (string.IsNullOrWhiteSpace(entity.VipClsId))
                {
                    vstrVal = "";
                }
                else
                {
                    string[] vipClsIds = entity.VipClsId.Split(';');
                    foreach (string vipClsId in vipClsIds)
                    {
                        if (!string.IsNullOrEmpty(vipClsId))
                            vstrVal += PelmeRa.Bll.EntityBiz<VipClsBiz, VipCls>.Proxy.Load(vipClsId).Name + ";";
                    }
                    vstrVal = vstrVal.Substring(0, vstrVal.Length - 1);
                }
                entity.VipClsName = vstrVal;
            }
            #endregion

            #region 指定会员组
            string vstrVal2 = "";
            // Scope "3" resolves VipGroup the same way. VipGroupName is only assigned inside this
            // branch, while VipClsName was cleared above for every plan.
            if (entity.PromotionFlag == "3")
            {
                if (string.IsNullOrWhiteSpace(entity.VipGroup))
                {
                    vstrVal2 = "";
                }
                else
                {
                    string[] vipGroupIds = entity.VipGroup.Split(';');
                    foreach (string vipGroupId in vipGroupIds)
                    {
                        if (!string.IsNullOrEmpty(vipGroupId))
                            vstrVal2 += PelmeRa.Bll.EntityBiz<VipGroupBiz, VipGroup>.Proxy.Load(vipGroupId).Name + ";";
                    }
                    vstrVal2 = vstrVal2.Substring(0, vstrVal2.Length - 1);
                }
                entity.VipGroupName = vstrVal2;
            }
            #endregion
        }
        /// <summary>
        /// IntegralResetPlanStop reports failure through errMsg. A non-empty message returns Status
        /// 0 with that text, and anything else returns Status 1.
        /// </summary>
        protected override ObjResult OnStop(string id, string cancelReason)
        {
            ObjResult objRet = new ObjResult() { Status = 0, Msg = "" };

            //终止计划  
            string errMsg;
            EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.IntegralResetPlanStop(id, Sess.User.ID, cancelReason, out errMsg);
            if (!string.IsNullOrEmpty(errMsg))
            {
                objRet.Msg = errMsg;
                return objRet;
            }

            objRet.Status = 1;
            return objRet;
        }
        /// <summary>
        /// The checks run in order, and the first failure returns Status 0 with its message.
        /// </summary>
        protected override ObjResult OnValidate(IntegralResetPlan entity)
        {
            ObjResult objRet = new ObjResult() { Status = 0, Msg = "" };
            #region 验证积分计划
            if (!string.IsNullOrEmpty(entity.PromotionFlag) && entity.PromotionFlag == "2" && entity.VipClsId == "")
            {
                objRet.Msg = "请指定会员类别。";
                return objRet;
            }
            if (string.IsNullOrEmpty(entity.MessageWay))
            {
                objRet.Msg = "请选择通知方式。";
                return objRet;
            }
            // When MessageWay is "2", the send date and send time checks are skipped. Two
            // BeginDate values count as unset: the DateTime default 0001-01-01 and 2000-12-31,
            // which OnSaveEntity stores when no date was given.
            if (entity.MessageWay != "2")
            {
                if (BaseUtil.VarToDate(entity.BeginDate).ToString("yyyy-MM-dd").Contains("0001-01-01") || BaseUtil.VarToDate(entity.BeginDate).ToString("yyyy-MM-dd").Contains("2000-12-31"))
                {
                    objRet.Msg = "请选择通知发送日期";
                    return objRet;
                }
                if (string.IsNullOrEmpty(entity.SendTime))
                {
                    objRet.Msg = "请选择通知发送时间";
                    return objRet;
                }
            }
            if (entity.IntegralDate == DateTime.MinValue)
            {
                objRet.Msg = "截止日期不能为空";
                return objRet;
            }
            if (entity.ResetDate == DateTime.MinValue)
            {
                objRet.Msg = "执行清零时间不能为空。";
                return objRet;
            }
            if (string.IsNullOrWhiteSpace(entity.MsgContent))
            {
                objRet.Msg = "清零前的消息提醒不能为空。";
                return objRet;
            }
            if (entity.IntegralDate > entity.ResetDate)
            {
                objRet.Msg = "将***（含当天)前的积分进行清零的时间不能大于执行清零时间。";
                return objRet;
            }
            if (entity.BeginDate > entity.ResetDate)
            {
                objRet.Msg = "开始发送日期必须小于等于执行清零时间。";
                return objRet;
            }
            // The first send moment is BeginDate's day joined with SendTime, and it must be
            // strictly earlier than ResetDate. For example, sending at 10:00 on the reset day with
            // the reset at 09:00 fails.
            if (BaseUtil.VarToDate(BaseUtil.VarToDate(entity.BeginDate).ToString("yyyy-MM-dd") + ' ' + (entity.SendTime ?? "").TrimStart()) >= BaseUtil.VarToDate(entity.ResetDate.ToString("yyyy-MM-dd HH:mm:ss")))
            {
                objRet.Msg = "开始发送时间必须小于执行清零时间。";
                return objRet;
            }
            if (entity.Days < 1)
            {
                objRet.Msg = "天数只能输入大于0的整数。";
                return objRet;
            }
            // ResetDate is compared with the clock at validation time, so a plan whose reset time
            // has already passed cannot be saved again.
            if (entity.ResetDate < DateTime.Now)
            {
                objRet.Msg = "执行清零时间必须大于当前时间。";
                return objRet;
            }
            // The service warning goes into Msg, but Status is still set to 1, so the warning does
            // not block saving.
            objRet.Msg = IsOpenSer();
            #endregion
            objRet.Status = 1;
            return objRet;
        }
        /// <summary>
        /// New plans get a sheet number from GetSheetNo for the user's organ, plus operator, time
        /// and branch. Every save stores a missing BeginDate as 2000-12-31 and resets EffectFlag,
        /// because OnLoadEntity derives the effective state from ApproveFlag.
        /// </summary>
        protected override void OnSaveEntity(IntegralResetPlan entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.GetSheetNo("VA", Sess.User.OrganNo);
                entity.Type = "VA";
                entity.OperId = Sess.User.ID;
                entity.OperDate = DateTime.Now;
                entity.BranchId = Sess.User.OperBranchId;
            }
            entity.BeginDate = entity.BeginDate == DateTime.MinValue ? BaseUtil.VarToDate("2000-12-31") : entity.BeginDate;
            entity.EffectFlag = false;
        }
        protected override ObjResult OnApprove(string id)
        {
            ObjResult objRet = new ObjResult();
            // After approving, the two IsOpen calls run in this order and their return values are
            // not used. The result always has Status 1, with any service warning in Msg.
            EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.Approve(id, true, Sess.User.ID);
            EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.IsOpenResetRemind();
            EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.IsOpenIntegralReset();

            objRet.Msg = IsOpenSer();

            objRet.Status = 1;
            return objRet;
        }

        /// <summary>
        /// Returns the warning text when IsOpenService throws or when its result, joined with "" so
        /// null becomes empty, has no characters. It returns "" otherwise.
        /// </summary>
        private string IsOpenSer()
        {
            try
            {
                if ((EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>.Proxy.IsOpenService() + "").Length < 1)
                {
                    return "请打开服务器数据库SQL Server代理服务,否则无法自动执行清零。";
                }
                return "";
            }
            catch
            {
                return "请打开服务器数据库SQL Server代理服务,否则无法自动执行清零。";
            }
        }
    }
}
