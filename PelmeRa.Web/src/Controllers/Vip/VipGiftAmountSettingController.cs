/*
 * Lets a page read and save gift-amount usage rules, which are stored on each VIP class record.
 * GetLoadData turns each class from VipClsBiz.Proxy.ListAll into a GiftAmtRule row. DoSaveEntity
 * first runs OnValidate, then walks the same class list. For each class it either copies the
 * matching submitted rule onto the class or resets that class. Rules are matched to classes only
 * by VipClsId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.Models.Promotion;
using PelmeRa.Web.ViewModel.Vip;


namespace PelmeRa.Web.Controllers.Vip
{
    public class VipGiftAmountSettingController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0614";
        }

        [HttpGet]
        public object GetLoadData()
        {
            VipGiftAmountSetting entity = new VipGiftAmountSetting();
            List<VipCls> cacheData = VipClsBiz.Proxy.ListAll();
            List<GiftAmtRule> giftAmtRuleList = new List<GiftAmtRule>();
            // When ListAll returns null or no classes, GiftAmtRuleList is left as the new entity
            // holds it, and the entity goes back without rules.
            if (cacheData != null && cacheData.Count > 0)
            {
                foreach (var cls in cacheData)
                {
                    GiftAmtRule tempGiftAmtRule = new GiftAmtRule();
                    tempGiftAmtRule.VipClsId = cls.Id;
                    tempGiftAmtRule.VipClsName = cls.Name;
                    tempGiftAmtRule.GiftAmtRuleType = cls.GiftAmtRuleType;
                    tempGiftAmtRule.GiftAmtRuleFull = cls.GiftAmtRuleFull;
                    tempGiftAmtRule.GiftAmtRuleGive = cls.GiftAmtRuleGive;
                    tempGiftAmtRule.GiftAmtRulePct = cls.GiftAmtRulePct;
                    giftAmtRuleList.Add(tempGiftAmtRule);
                }
                // The list collapses to one row when it has more than one rule and every rule
                // projects to the same tuple of type, full, pct, give and class id; that row's
                // class id and name are then blanked.
                if (giftAmtRuleList.Count > 1 && giftAmtRuleList.Select(x => new { x.GiftAmtRuleType, x.GiftAmtRuleFull, x.GiftAmtRulePct, x.GiftAmtRuleGive, x.VipClsId }).Distinct().Count() == 1)
                {
                    var rulelist = new List<GiftAmtRule>();
                    var rule = giftAmtRuleList.ElementAt(0);
                    rule.VipClsId = "";
                    rule.VipClsName = "";
                    rulelist.Add(rule);
                    entity.GiftAmtRuleList = rulelist;
                }
                else
                {
                    entity.GiftAmtRuleList = giftAmtRuleList;
                }
            }
            return entity;
        }
        [HttpPost]
        public ObjResult DoSaveEntity(VipGiftAmountSetting entity)
        {
            ObjResult result = OnValidate(entity);
            if (result.Status != 1)
            {
                return result;
            }

            try
            {
                // A list that is present but empty leads to one reset call with an empty condition
                // instead of the per-class loop below.
                if (entity.GiftAmtRuleList != null && entity.GiftAmtRuleList.Count == 0)
                {
                    VipClsBiz.Proxy.ResetGiftAmtToVipcls(@"");
                }
                else
                {
                    List<VipCls> cacheData = VipClsBiz.Proxy.ListAll();
                    if (cacheData != null && cacheData.Count > 0)
                    {
                        // Each class is handled once per save: one with a submitted rule gets the
                        // four rule fields copied and is written through SetGiftAmtToVipcls, and
                        // one without a rule is reset with a condition limited to its own Id.
                        // Example: classes A, B and C with rules for A and C update A and C and
                        // reset B.
                        foreach (var clsModel in cacheData)
                        {
                            if (entity.GiftAmtRuleList.Exists(a => a.VipClsId == clsModel.Id))
                            {
                                // Find yields the single rule for this class, because OnValidate
                                // has already rejected lists with repeated class ids.
                                GiftAmtRule rule = entity.GiftAmtRuleList.Find(a => a.VipClsId == clsModel.Id);
                                if (rule != null)
                                {
                                    clsModel.GiftAmtRuleType = rule.GiftAmtRuleType;
                                    clsModel.GiftAmtRuleGive = rule.GiftAmtRuleGive;
                                    clsModel.GiftAmtRuleFull = rule.GiftAmtRuleFull;
                                    clsModel.GiftAmtRulePct = rule.GiftAmtRulePct;
                                    VipClsBiz.Proxy.SetGiftAmtToVipcls(clsModel);
                                }
                            }
                            else
                            {
                                string sql = " and Id = '" + clsModel.Id + "'";
                                VipClsBiz.Proxy.ResetGiftAmtToVipcls(sql);
                            }
                        }
                    }
                }

            }
            catch (Exception err)
            {
                // Exceptions propagate, so on failure the log line and the Status 1 result below
                // are not reached.
                throw err;
            }

            Share.Log("赠送金额使用规则", "修改赠送金额使用规则成功");
            result.Status = 1;
            return result;
        }

        protected ObjResult OnValidate(VipGiftAmountSetting entity)
        {
            ObjResult result = new ObjResult();
            // Status starts at 0, and each check returns its message on the first failure; an
            // empty rule list skips every check and passes.
            result.Status = 0;
            if (entity.GiftAmtRuleList.Count > 0)
            {
                if (entity.GiftAmtRuleList.Exists(p => string.IsNullOrWhiteSpace(p.VipClsId)))
                {
                    result.Msg = "会员类别不能为空。";
                    return result;
                }
                // For type "1" both the settlement and gift strings must be present before the
                // split comparison below calls Split on them.
                if (entity.GiftAmtRuleList.Exists(p => p.GiftAmtRuleType == "1" && string.IsNullOrWhiteSpace(p.GiftAmtRuleFull)))
                {
                    result.Msg = "满金额折扣类型时，结算金额不能为空。";
                    return result;
                }
                if (entity.GiftAmtRuleList.Exists(p => p.GiftAmtRuleType == "1" && string.IsNullOrEmpty(p.GiftAmtRuleGive)))
                {
                    result.Msg = "满金额折扣类型时，可用赠送金额不能为空。";
                    return result;
                }
                // Full and Give are slash-separated lists of equal length: "100/200" with "10/20"
                // gives 2 and 2 and passes, while "100/200" with "10" gives 2 and 1 and fails.
                if (entity.GiftAmtRuleList.Exists(p => p.GiftAmtRuleType == "1" && p.GiftAmtRuleFull.Split('/').Length != p.GiftAmtRuleGive.Split('/').Length))
                {
                    result.Msg = "结算金额和可用赠送金额数量不匹配。";
                    return result;
                }
                // Counting distinct class ids finds repeats: three rules over two class ids gives
                // 3 > 2 and fails.
                if (entity.GiftAmtRuleList.Count > entity.GiftAmtRuleList.Select(x => new { x.VipClsId }).Distinct().Count())
                {
                    result.Msg = "同一个会员类别，只能有一种赠送规则。";
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }
    }
}
