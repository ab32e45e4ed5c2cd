/*
 * Serves the points-rule settings page. GetLoadData returns the organisation's integral switches
 * together with the base, item-class and brand rule lists, and DoSaveEntity writes them back.
 * Saving runs OnValidate first. It then compares four switches with the values GetBaseSysSetting
 * reads now, and stores and logs only the ones that changed. The rule lists are replaced as a
 * whole: a delete followed by inserts of the three posted lists inside one TransactionScope, with
 * one log row per inserted rule through InsertLog. All setting reads are scoped to the current
 * user's OrganNo.
 */
namespace PelmeRa.Web.Controllers.Vip
{
    using ZalvoRa.Core;
    using PelmeRa.Bll;
    using PelmeRa.Bll.Sales;
    using PelmeRa.Bll.SysManagement;
    using PelmeRa.Bll.Vip;
    using PelmeRa.Model;
    using PelmeRa.Model.SysManagement;
    using PelmeRa.Model.Vip;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Models;
    using PelmeRa.Web.ViewModel.Vip;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.Http;
    using System.Data;
    using System.Transactions;
    using NPOI.XSSF.UserModel;

    public class IntegralSettingNewController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0605";
        }
        [HttpGet]
        public object GetLoadData()
        {
            // Bundles the current switch values with the three stored rule lists so the page fills
            // in from a single request.
            return new
            {
                IntegralSet = GetBaseSysSetting(),
                BaseRule = VipBaseIntegralBiz.Proxy.ListBaseAll(),
                ClsRule = VipBaseIntegralBiz.Proxy.ListItemClsSettingAll(),
                BrandRule = VipBaseIntegralBiz.Proxy.ListItemBrandSettingAll()
            };
        }

        /// <summary>
        /// 获取积分设置基础参数
        /// </summary>
        /// <returns></returns>
        public ViewIntegralSetting GetBaseSysSetting()
        {
            // Starts from the view model's defaults; a setting not stored for this OrganNo leaves
            // its field untouched, so the page sees the default rather than an error.
            var baseIntegralSet = new ViewIntegralSetting();
            SysSetting setting = null;
            //礼券消费允许积分
            setting = SysSettingBiz.Proxy.LoadByKey("Vip_Integral_GiftCertificate", user.OrganNo);
            if (null != setting)
            {
                // Only the exact string "1" turns a switch on; any other stored value reads as
                // off.
                baseIntegralSet.Vip_Integral_GiftCertificate = setting.Value == "1";
            }
            //特价商品允许积分
            setting = SysSettingBiz.Proxy.LoadByKey("Vip_Integral_PromotionItem", user.OrganNo);
            if (null != setting)
            {
                baseIntegralSet.Vip_Integral_PromotionItem = setting.Value == "1";
            }
            //积分取整
            setting = SysSettingBiz.Proxy.LoadByKey("Vip_Integral_Integer", user.OrganNo);
            if (null != setting)
            {
                baseIntegralSet.Vip_Integral_Integer = setting.Value == "1";
            }
            //手工改价参与积分
            setting = SysSettingBiz.Proxy.LoadByKey("Vip_Integral_ChangePrice", user.OrganNo);
            if (null != setting)
            {
                baseIntegralSet.Vip_Integral_ChangePrice = setting.Value == "1";
            }

            //指定范围积分按商品类别
            setting = SysSettingBiz.Proxy.LoadByKey("Vip_Intgetral_ItemCls_Flag", user.OrganNo);
            // Unlike the switches above, the range-type fields are always assigned: a missing
            // setting and any value other than "1" both give "0".
            if (null != setting && setting.Value == "1")
            {
                baseIntegralSet.VipIntegralItemClsType = "1";
            }
            else
            {
                baseIntegralSet.VipIntegralItemClsType = "0";
            }

            //指定范围积分按品牌
            setting = SysSettingBiz.Proxy.LoadByKey("Vip_Intgetral_ItemBrand_Flag", user.OrganNo);
            if (null != setting && setting.Value == "1")
            {
                baseIntegralSet.VipIntegralItemBrandType = "1";
            }
            else
            {
                baseIntegralSet.VipIntegralItemBrandType = "0";
            }

            //积分转储值 积分换耗权是否允许
            setting = SysSettingBiz.Proxy.LoadByKey("Retail_IntegralChangeCash_Flag", user.OrganNo);
            if (null != setting)
            {
                // Kept as the raw stored string, while the three numeric settings below are parsed
                // with BaseUtil.VarToFloat.
                baseIntegralSet.Retail_IntegralChangeCash_Flag = setting.Value;
            }
            //积分转储兑换金额限制
            setting = SysSettingBiz.Proxy.LoadByKey("Retail_IntegralChangeCash_Limit", user.OrganNo);
            if (null != setting)
            {
                baseIntegralSet.Retail_IntegralChangeCash_Limit = BaseUtil.VarToFloat(setting.Value);
            }
            //积分转储兑换金额的倍数
            setting = SysSettingBiz.Proxy.LoadByKey("Retail_IntegralChangeCash_Modulus", user.OrganNo);
            if (null != setting)
            {
                baseIntegralSet.Retail_IntegralChangeCash_Modulus = BaseUtil.VarToFloat(setting.Value);
            }
            //积分转储1元所需积分
            setting = SysSettingBiz.Proxy.LoadByKey("Vip_Intergral_ToBalance", user.OrganNo);
            if (null != setting)
            {
                baseIntegralSet.Vip_Intergral_ToBalance = BaseUtil.VarToFloat(setting.Value);
            }
            return baseIntegralSet;
        }

        /// <summary>
        /// 保存积分设置
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult DoSaveEntity(ViewIntegralSetting entity)
        {
            ObjResult objRes = OnValidate(entity);
            if (objRes.Status != 1)
            {
                return objRes;
            }
            // OnValidate returned Status 1; it is reset here so the failure return inside the
            // transaction reports 0, and Status becomes 1 only after the scope completes.
            objRes.Status = 0;

            string funcId = "积分规则";
            // Read before any write so each switch can be compared with the value currently stored
            // for this organisation.
            ViewIntegralSetting oldEntity = GetBaseSysSetting();
            // One SysSetting instance is reused for the four switches, and each block sets Id,
            // Name and Value before SaveSet. A moved block must keep that order. Only these four
            // switches are written here; the range-type and conversion settings that
            // GetBaseSysSetting loads are not saved by this method.
            SysSetting sysSet = new SysSetting();

            //特价商品允许积分
            sysSet.Id = "Vip_Integral_PromotionItem";
            sysSet.Name = "特价商品允许积分";
            sysSet.Value = entity.Vip_Integral_PromotionItem ? "1" : "0";
            // Compares in the stored "1"/"0" form; an unchanged switch is neither saved nor
            // logged, so resubmitting the same page writes no setting rows.
            if ((oldEntity.Vip_Integral_PromotionItem ? "1" : "0") != sysSet.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, oldEntity.Vip_Integral_PromotionItem ? "1" : "0", funcId);
            }

            //礼券消费允许积分
            sysSet.Id = "Vip_Integral_GiftCertificate";
            sysSet.Name = "礼券消费允许积分";
            sysSet.Value = entity.Vip_Integral_GiftCertificate ? "1" : "0";
            if ((oldEntity.Vip_Integral_GiftCertificate ? "1" : "0") != sysSet.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, oldEntity.Vip_Integral_GiftCertificate ? "1" : "0", funcId);
            }

            //积分取整
            sysSet.Id = "Vip_Integral_Integer";
            sysSet.Name = "积分要求取整";
            sysSet.Value = entity.Vip_Integral_Integer ? "1" : "0";
            if ((oldEntity.Vip_Integral_Integer ? "1" : "0") != sysSet.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, oldEntity.Vip_Integral_Integer ? "1" : "0", funcId);
            }

            //手工改价参与积分
            sysSet.Id = "Vip_Integral_ChangePrice";
            sysSet.Name = "手工改价参与积分";
            sysSet.Value = entity.Vip_Integral_ChangePrice ? "1" : "0";
            if ((oldEntity.Vip_Integral_ChangePrice ? "1" : "0") != sysSet.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, oldEntity.Vip_Integral_ChangePrice ? "1" : "0", funcId);
            }

            // The three lists are merged into one sequence for insertion, and each item keeps its
            // own IntegralRangeType, which InsertLog uses to word the entry. The lists must not be
            // null, since OnValidate already reads Count on each.
            List<VipBaseIntegral> listVipBaseIntegral = new List<VipBaseIntegral>();
            listVipBaseIntegral.AddRange(entity.IntegralBaseList);
            listVipBaseIntegral.AddRange(entity.IntegralItemClsList);
            listVipBaseIntegral.AddRange(entity.IntegralItemBrandList);

            //先删除再插入
            using (var scope = new TransactionScope())
            {
            // The delete runs first, inside the scope. When all three lists are empty nothing is
            // inserted and the scope still completes, so the delete alone is committed.
            VipBaseIntegralBiz.Proxy.DeleteVipBaseIntegral();
            if (listVipBaseIntegral.Count > 0)
            {
                // If an insert throws, the delete and the rows written before it are rolled back.
                // The caller then gets the failure message with Status 0.
                try
                {
                    foreach (VipBaseIntegral item in listVipBaseIntegral)
                    {
                        VipBaseIntegralBiz.Proxy.Insert(item);
                        // The log write sits inside the same try as the insert, so an exception
                        // from either one leads to the failure return.
                        InsertLog(item.IntegralRangeType, item.IntegralRangeCode, item.ConsAmt, item.IntegralScore, item.VipClsId, item.BranchId);
                    }
                }
                catch (Exception)
                {
                    objRes.Msg = "设置失败。";
                    return objRes;
                }
            }
            // Commits the delete and all inserts together; the catch returns before reaching this
            // line.
            scope.Complete();
            }

            objRes.Status = 1;
            return objRes;
        }

        /// <summary>
        /// Checks the three rule lists in order and returns at the first failure, with Status 0 and
        /// a message naming the list and the problem. Status 1 means every check passed, and empty
        /// lists are skipped.
        /// </summary>
        protected ObjResult OnValidate(ViewIntegralSetting entity)
        {
            var objRes = new ObjResult();
            objRes.Status = 0;

            if (entity.IntegralBaseList.Count > 0)
            {
                // A rule needs a positive spend amount and a positive points value; VarToFloat
                // converts each before the comparison, so 0 or a negative amount fails.
                if (entity.IntegralBaseList.Exists(p => string.IsNullOrWhiteSpace(p.ConsAmt.ToString()) || BaseUtil.VarToFloat(p.ConsAmt) <= 0))
                {
                    objRes.Msg = "基础积分规则 消费金额必须大于0";
                    return objRes;
                }
                if (entity.IntegralBaseList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralScore.ToString()) || BaseUtil.VarToFloat(p.IntegralScore) <= 0))
                {
                    objRes.Msg = "基础积分规则 积分值必须大于0";
                    return objRes;
                }

                // Anonymous types compare by value, so Distinct collapses rows with the same range
                // type, branch and member class. Example: two base rows with the same BranchId,
                // VipClsId and range type but different amounts give 2 rows and 1 distinct key; 2
                // > 1, so the save is rejected.
                var distinctList = entity.IntegralBaseList.Select(x => new
                {
                    IntegralRangeType = x.IntegralRangeType,
                    BranchId = x.BranchId,
                    VipClsId = x.VipClsId
                }).Distinct().ToList();

                if (entity.IntegralBaseList.Count > distinctList.Count)
                {
                    objRes.Msg = "基础积分规则不能重复设置。";
                    return objRes;
                }
            }

            if (entity.IntegralItemClsList.Count > 0)
            {
                // Class and brand rules also need a target code. Their duplicate key uses that
                // code in place of the range type, so the same code may appear once per branch and
                // member class.
                if (entity.IntegralItemClsList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralRangeCode)))
                {
                    objRes.Msg = "指定范围按商品类别 商品类别不能为空。";
                    return objRes;
                }
                if (entity.IntegralItemClsList.Exists(p => string.IsNullOrWhiteSpace(p.ConsAmt.ToString()) || BaseUtil.VarToFloat(p.ConsAmt) <= 0))
                {
                    objRes.Msg = "指定范围按商品类别 消费金额必须大于0";
                    return objRes;
                }
                if (entity.IntegralItemClsList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralScore.ToString()) || BaseUtil.VarToFloat(p.IntegralScore) <= 0))
                {
                    objRes.Msg = "指定范围按商品类别 积分值必须大于0";
                    return objRes;
                }

                var distinctList = entity.IntegralItemClsList.Select(x => new
                {
                    BranchId = x.BranchId,
                    VipClsId = x.VipClsId,
                    IntegralRangeCode = x.IntegralRangeCode
                }).Distinct().ToList();

                if (entity.IntegralItemClsList.Count > distinctList.Count)
                {
                    objRes.Msg = "指定范围按商品类别 积分规则不能重复设置。";
                    return objRes;
                }
            }

            if (entity.IntegralItemBrandList.Count > 0)
            {
                if (entity.IntegralItemBrandList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralRangeCode)))
                {
                    objRes.Msg = "指定范围积分按品牌 商品品牌不能为空。";
                    return objRes;
                }
                if (entity.IntegralItemBrandList.Exists(p => string.IsNullOrWhiteSpace(p.ConsAmt.ToString()) || BaseUtil.VarToFloat(p.ConsAmt) <= 0))
                {
                    objRes.Msg = "指定范围积分按品牌 消费金额必须大于0";
                    return objRes;
                }
                if (entity.IntegralItemBrandList.Exists(p => string.IsNullOrWhiteSpace(p.IntegralScore.ToString()) || BaseUtil.VarToFloat(p.IntegralScore) <= 0))
                {
                    objRes.Msg = "指定范围积分按品牌 积分值必须大于0";
                    return objRes;
                }

                var distinctList = entity.IntegralItemBrandList.Select(x => new
                {
                    BranchId = x.BranchId,
                    VipClsId = x.VipClsId,
                    IntegralRangeCode = x.IntegralRangeCode
                }).Distinct().ToList();

                if (entity.IntegralItemBrandList.Count > distinctList.Count)
                {
                    objRes.Msg = "指定范围积分按品牌 积分规则不能重复设置。";
                    return objRes;
                }
            }
            objRes.Status = 1;
            return objRes;
        }

        /// <summary>
        /// 时间判断
        /// </summary>
        /// <param name="begin1">A时间端开始</param>
        /// <param name="end1">A时间端结束</param>
        /// <param name="begin2">B时间端开始</param>
        /// <param name="end2">B时间端结束</param>
        /// <returns></returns>
        private bool TimeCompare(string begin1, string end1, string begin2, string end2)
        {
            // Both time-of-day strings are joined to today's date so they can be parsed and
            // compared; a string Convert.ToDateTime cannot parse throws.
            string strToDateNowTime = System.DateTime.Now.ToString("yyyy-MM-dd");
            DateTime begintime1 = Convert.ToDateTime(strToDateNowTime + " " + begin1);
            DateTime endtime1 = Convert.ToDateTime(strToDateNowTime + " " + end1);


            DateTime begintime2 = Convert.ToDateTime(strToDateNowTime + " " + begin2);
            DateTime endtime2 = Convert.ToDateTime(strToDateNowTime + " " + end2);
            // Returns false when the intervals overlap, including touching ends. Example:
            // 08:00–10:00 against 10:00–12:00 meets begin1 <= begin2 and end1 >= begin2, so false.
            // 08:00–09:00 against 10:00–12:00 matches neither clause and gives true.
            if ((begintime1 <= begintime2 && endtime1 >= begintime2) || (begintime1 >= begintime2 && begintime1 <= endtime2))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes one log row per inserted rule for the current session user, with null user fields
        /// stored as the text "null".
        /// </summary>
        private void InsertLog(string IntegralRangeType, string IntegralRangeCode, double ConsAmt, double IntegralScore, string VipClsId, string BranchId)
        {
            SysLog log = new SysLog();
            log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo; ;
            log.LogType = "0";
            log.FuncName = "权益积分规则";
            log.OperDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // An empty BranchId or VipClsId is written with the all-branches or all-classes label
            // instead of an empty value.
            string br = BranchId == "" ? "所有机构" : BranchId;
            string cls = VipClsId == "" ? "所有类别" : VipClsId;
            // Range type "1" is worded as an item-class rule and "2" as a brand rule, each
            // followed by IntegralRangeCode. Any other type, including null, is worded as a base
            // rule without a code.
            if (IntegralRangeType == "1")
            {
                log.Description = "基础积分-按类别：机构：" + br + "，会员类别：" + cls + "，按商品类别" + IntegralRangeCode + "，消费金额：" + ConsAmt.ToString() + "，积分：" + IntegralScore.ToString() + ",保存时间：" + System.DateTime.Now.ToString();
            }
            else if (IntegralRangeType == "2")
            {
                log.Description = "基础积分-按品牌：机构：" + br + "，会员类别：" + cls + "，按商品品牌，" + IntegralRangeCode + "，消费金额：" + ConsAmt.ToString() + "，积分：" + IntegralScore.ToString() + ",保存时间：" + System.DateTime.Now.ToString();
            }
            else
            {
                log.Description = "基础积分：机构：" + br + "，会员类别：" + cls + "，消费金额：" + ConsAmt.ToString() + "，积分：" + IntegralScore.ToString() + ",保存时间：" + System.DateTime.Now.ToString();
            }

            SysLogBiz.Proxy.Insert(log);
        }
    }
}
