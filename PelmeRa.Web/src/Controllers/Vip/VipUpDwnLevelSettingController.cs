/*
 * Serves the page that edits VIP class upgrade and downgrade rules, which are stored as fields on
 * each VipCls record. GetLoadData reads every class and splits those fields into an upgrade list
 * and a downgrade list. DoSaveEntity takes the two lists back, checks them with OnValidate and
 * rewrites the rule fields of every class. OnValidate stops at the first broken rule, returning
 * Status 0 with a message, and consults GetOpenSerMsg only when downgrade rules are posted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using VellaVio;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Model;
using PelmeRa.Web.ViewModel.Vip;
using SessionRedis;
using LanteTec;



namespace PelmeRa.Web.Controllers.Vip
{
    public class VipUpDwnLevelSettingController : BasePageController
    {
        #region OnLoad

        protected override string GetFuncId()
		{
            return "0620";  
		}

        #endregion

        [HttpGet]
        public object GetLoadData()
        {
            VipUpDwnLevelSetting model = new VipUpDwnLevelSetting();

            List<VipCls> vipclsModel = VipClsBiz.Proxy.ListAll();
            List<VipClsUpLevel> levelSetAmtList = new List<VipClsUpLevel>();
            List<VipClsDownLevel> levelSetDownList = new List<VipClsDownLevel>();
            if (vipclsModel != null && vipclsModel.Count > 0)
            {
                // Only classes with PaidFlag "0" become rows; other classes are left out of both
                // lists even if they carry rule fields.
                List<VipCls> stepvipclsModel = vipclsModel.Where(a => a.PaidFlag == "0").ToList();
                if (stepvipclsModel != null && stepvipclsModel.Count > 0)
                {
                    foreach (VipCls clsModel in stepvipclsModel)
                    {
                        VipClsUpLevel amountModel = new VipClsUpLevel();
                        amountModel.VipClsId = clsModel.Id;
                        amountModel.VipClsName = clsModel.Name;
                        amountModel.HigherId = clsModel.HigherId;
                        amountModel.HigherName = clsModel.HigherName;
                        amountModel.LimitConsAmt = clsModel.LimitConsAmt;
                        amountModel.OneLimitConsAmt = clsModel.OneLimitConsAmt;
                        amountModel.LimitConsIntegral = clsModel.LimitConsIntegral;
                        amountModel.RecentAmtUpMonth = clsModel.RecentAmtUpMonth;
                        amountModel.RecentIntegralUpMonth = clsModel.RecentIntegralUpMonth;
                        // A class enters the upgrade list only when its HigherId is non-empty, so
                        // thresholds without a target are not shown.
                        if (clsModel.HigherId.VarToStr() != "")
                        {
                            levelSetAmtList.Add(amountModel);
                        }
                        // A downgrade row is built only when DownVipClsId is non-empty,
                        // independently of whether the class has an upgrade row.
                        if (clsModel.DownVipClsId.VarToStr() != "")
                        {
                            VipClsDownLevel downModel = new VipClsDownLevel();
                            downModel.VipClsId = clsModel.Id;
                            downModel.VipClsName = clsModel.Name;
                            downModel.DownVipClsId = clsModel.DownVipClsId;
                            downModel.DownVipClsName = clsModel.DownVipClsName;
                            downModel.DownAmount = clsModel.DownAmount;
                            downModel.RecentDownMonth = clsModel.RecentDownMonth;
                            downModel.DownDataType = clsModel.DownDataType;
                            levelSetDownList.Add(downModel);
                        }
                    }
                }
            }

            // With no classes, or none matching the filter, both lists are empty rather than null.
            model.VipClsAmtUpLevelList = levelSetAmtList;
            model.VipClsDownLevelList = levelSetDownList;

            return model;
        }

        [HttpPost]
        public ObjResult DoSaveEntity(VipUpDwnLevelSetting entity)
        {
            // Validation runs before any write, so a rejected request leaves every class
            // unchanged.
            ObjResult result = OnValidate(entity);
            if (result.Status != 1)
            {
                return result;
            }
            try
            {
                // Every class is processed here, including those whose PaidFlag is not "0" and
                // which therefore never appear in GetLoadData.
                List<VipCls> vipclsModel = VipClsBiz.Proxy.ListAll();
                if (vipclsModel != null && vipclsModel.Count > 0)
                {

                    foreach (VipCls clsModel in vipclsModel)
                    {
                        // Rule fields are reset and saved first, so a class absent from both
                        // posted lists ends with no targets, zero thresholds, a 12-month downgrade
                        // window and DownDataType "0".
                        clsModel.HigherId = "";
                        clsModel.LimitConsAmt = 0;
                        clsModel.OneLimitConsAmt = 0;
                        clsModel.DownVipClsId = "";
                        clsModel.DownAmount = 0;
                        clsModel.LimitConsIntegral = 0;
                        clsModel.RecentAmtUpMonth = 0;
                        clsModel.RecentIntegralUpMonth = 0;
                        clsModel.RecentDownMonth = 12;
                        clsModel.DownDataType = "0";
                        VipClsBiz.Proxy.SetUpDownToVipcls(clsModel);

                        if (entity.VipClsAmtUpLevelList.Exists(a => a.VipClsId == clsModel.Id))
                        {
                            // OnValidate rejects duplicate class ids, so Find returns the only
                            // entry for this class.
                            VipClsUpLevel upModel = entity.VipClsAmtUpLevelList.Find(a => a.VipClsId == clsModel.Id);
                            if (upModel != null)
                            {
                                clsModel.HigherId = upModel.HigherId;
                                clsModel.LimitConsAmt = upModel.LimitConsAmt;
                                clsModel.OneLimitConsAmt = upModel.OneLimitConsAmt;
                                clsModel.LimitConsIntegral = upModel.LimitConsIntegral;
                                clsModel.RecentAmtUpMonth = upModel.RecentAmtUpMonth;
                                clsModel.RecentIntegralUpMonth = upModel.RecentIntegralUpMonth;
                                VipClsBiz.Proxy.SetUpDownToVipcls(clsModel);
                            }
                        }

                        if (entity.VipClsDownLevelList.Exists(a => a.VipClsId == clsModel.Id))
                        {
                            // clsModel still holds any upgrade values set above, so this save
                            // writes both directions together; a class with both rules is saved
                            // three times.
                            VipClsDownLevel downModel = entity.VipClsDownLevelList.Find(a => a.VipClsId == clsModel.Id);
                            if (downModel != null)
                            {
                                clsModel.DownVipClsId = downModel.DownVipClsId;
                                clsModel.DownAmount = downModel.DownAmount;
                                clsModel.DownDataType = downModel.DownDataType;
                                clsModel.RecentDownMonth = downModel.RecentDownMonth;
                                VipClsBiz.Proxy.SetUpDownToVipcls(clsModel);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Reached only when the loop completes; an exception propagates past this line, so no
            // log entry is written.
            Share.Log("会员升降级规则", "修改会员升降级规则成功");

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 判断是否开启服务
        /// </summary>
        /// <returns></returns>
        private string GetOpenSerMsg()
        {
            // Returns an empty string when the service check gives non-empty text; an empty
            // result, a null result (whose ToString call throws) or any other exception all yield
            // the same warning.
            string _returnval = string.Empty;
            try
            {
                object aaa = IntegralResetPlanBiz.Proxy.IsOpenService();
                if (aaa.ToString().Length < 1) _returnval = "请打开服务器数据库SQL Server代理服务,否则无法自动生效会员权益及降级任务。<br>";
            }
            catch
            {
                _returnval = "请打开服务器数据库SQL Server代理服务,否则无法自动生效会员权益及降级任务。<br>";
            }
            return _returnval;
        }

        protected ObjResult OnValidate(VipUpDwnLevelSetting entity)
        {
            // Status starts at 0 so every early return reports failure; only passing all rules
            // sets it to 1.
            ObjResult result = new ObjResult();
            result.Status = 0;

            #region down

            if (entity.VipClsDownLevelList.Count > 0)
            {
                // 会员类别不能为空
                if (entity.VipClsDownLevelList.Exists(p => string.IsNullOrWhiteSpace(p.VipClsId)))
                {
                    result.Msg = "会员类别不能为空。";
                    return result;
                }

                // 会员降级
                if (entity.VipClsDownLevelList.Exists(p => p.DownAmount.VarToFloat().Dequal(0) && !string.IsNullOrWhiteSpace(p.DownVipClsId)))
                {
                    result.Msg = "您设置了降级后类别，请设置年累计消费金额。";
                    return result;
                }
                if (entity.VipClsDownLevelList.Exists(p => p.DownAmount.VarToFloat() > 0 && string.IsNullOrWhiteSpace(p.DownVipClsId)))
                {
                    result.Msg = "您设置了年累计消费金额，请设置降级后类别。";
                    return result;
                }
                if (entity.VipClsDownLevelList.Exists(p => p.VipClsId == p.DownVipClsId))
                {
                    result.Msg = "降级的会员类别不能与当前会员类别相同。";
                    return result;
                }
                // Distinct on an anonymous type compares VipClsId values, so ids A, B, A give 3
                // entries against 2 distinct and are rejected; this keeps the Find in DoSaveEntity
                // to a single match.
                if (entity.VipClsDownLevelList.Count > entity.VipClsDownLevelList.Select(x => new { x.VipClsId }).Distinct().Count())
                {
                    result.Msg = "一个会员类别只能有一个降级规则。";
                    return result;
                }
            }

            #endregion

            #region up
            if (entity.VipClsAmtUpLevelList.Count > 0)
            {
                // 会员类别不能为空
                if (entity.VipClsAmtUpLevelList.Exists(p => string.IsNullOrWhiteSpace(p.VipClsId)))
                {
                    result.Msg = "会员类别不能为空。";
                    return result;
                }

                // 会员升级
                if (entity.VipClsAmtUpLevelList.Exists(p => (p.LimitConsAmt.VarToFloat() > 0 || p.OneLimitConsAmt.VarToFloat() > 0 || p.LimitConsIntegral.VarToFloat() > 0) && string.IsNullOrWhiteSpace(p.HigherId)))
                {
                    result.Msg = "您设置了升级消费额/累计积分，请设置升级后类别。";
                    return result;
                }
                // A target needs at least one non-zero threshold; an entry with all three at zero
                // and no HigherId passes both checks.
                if (entity.VipClsAmtUpLevelList.Exists(p => p.LimitConsAmt.VarToFloat().Dequal(0) && p.OneLimitConsAmt.VarToFloat().Dequal(0) && p.LimitConsIntegral.VarToFloat().Dequal(0) && !string.IsNullOrWhiteSpace(p.HigherId)))
                {
                    result.Msg = "您设置了升级后类别，请设置升级消费额/累计积分。";
                    return result;
                }
                if (entity.VipClsAmtUpLevelList.Exists(p => p.VipClsId == p.HigherId))
                {
                    result.Msg = "升级的会员类别不能与当前会员类别相同。";
                    return result;
                }                
                // Same duplicate rule as for downgrades, so each class has at most one upgrade
                // entry.
                if (entity.VipClsAmtUpLevelList.Count > entity.VipClsAmtUpLevelList.Select(x => new { x.VipClsId }).Distinct().Count())
                {
                    result.Msg = "一个会员类别只能有一个升级规则。";
                    return result;
                }
            }

            #endregion

            #region 判断有没有开启服务
            // Checked only when downgrade rules are posted and after all other rules, so a request
            // without downgrades never calls GetOpenSerMsg.
            if (entity.VipClsDownLevelList.Count > 0)
            {
                string openserviceresult = GetOpenSerMsg();
                if (!String.IsNullOrEmpty(openserviceresult))
                {
                    result.Msg = openserviceresult;
                    return result;
                }
            }
            #endregion

            result.Status = 1;
            return result;
        }

    }
}
