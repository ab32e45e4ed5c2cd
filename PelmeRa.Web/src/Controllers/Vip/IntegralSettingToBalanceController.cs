/*
 * Serves the page that sets how many points convert to one unit of stored balance. GetLoadData
 * returns the organisation's integral settings from GetBaseSysSetting. DoSaveEntity runs once
 * OnValidate accepts a positive rate. It writes only Vip_Intergral_ToBalance, saving and logging
 * it when its string form differs from the stored one. Other fields of the posted model are not
 * saved here.
 */
namespace PelmeRa.Web.Controllers.Vip
{
    using ZalvoRa.Core;
    using PelmeRa.Bll;
    using PelmeRa.Bll.Sales;
    using PelmeRa.Bll.Vip;
    using PelmeRa.Model;
    using PelmeRa.Model.SysManagement;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Models;
    using PelmeRa.Web.ViewModel.Vip;
    using Newtonsoft.Json;
    using System;
    using System.Web;
    using System.Web.Http;
    using NPOI.XSSF.UserModel;

    public class IntegralSettingToBalanceController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0663";
        }
        [HttpGet]
        public object GetLoadData()
        {
            return new
            {
                IntegralSet = GetBaseSysSetting()
            };
        }

        /// <summary>
        /// 获取积分设置基础参数
        /// </summary>
        /// <returns></returns>
        public ViewIntegralSetting GetBaseSysSetting()
        {
            // Fields whose setting is missing for this OrganNo keep the model's defaults, and
            // switches read as on only when the stored value is exactly "1". The item-class and
            // brand range flags are not read here.
            var baseIntegralSet = new ViewIntegralSetting();
            SysSetting setting = null;
            //礼券消费允许积分
            setting = SysSettingBiz.Proxy.LoadByKey("Vip_Integral_GiftCertificate", user.OrganNo);
            if (null != setting)
            {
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

            //积分转储值 积分换耗权是否允许
            setting = SysSettingBiz.Proxy.LoadByKey("Retail_IntegralChangeCash_Flag", user.OrganNo);
            if (null != setting)
            {
                // Kept as the raw string; the three numeric settings below are parsed with
                // VarToFloat.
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
        /// 保存积分转储规则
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
            // Reset after validation so the result reports 0 until the setting has been handled.
            objRes.Status = 0;

            string funcId = "积分转储规则";
            ViewIntegralSetting oldEntity = GetBaseSysSetting();
            SysSetting sysSet = new SysSetting();

            //积分转储1元所需积分
            sysSet.Id = "Vip_Intergral_ToBalance";
            sysSet.Name = "积分转储1元所需积分";
            sysSet.Value = BaseUtil.VarToStr(entity.Vip_Intergral_ToBalance);
            // Both sides go through VarToStr, so the stored and posted numbers compare in the same
            // text form. Example: stored 100 and posted 100 give equal strings, so nothing is
            // saved or logged. Posted 120 saves the new text and logs the old value.
            if (BaseUtil.VarToStr(oldEntity.Vip_Intergral_ToBalance) != sysSet.Value)
            {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, BaseUtil.VarToStr(oldEntity.Vip_Intergral_ToBalance), funcId);
            }

            // Status is 1 whether or not the value changed.
            objRes.Status = 1;
            return objRes;
        }

        protected ObjResult OnValidate(ViewIntegralSetting entity)
        {
            var objRes = new ObjResult();
            objRes.Status = 0;

            //积分转储1元所需积分
            if (BaseUtil.VarToFloat(entity.Vip_Intergral_ToBalance) <= 0)
            {
                // Reached when VarToFloat gives zero or less for the posted rate; Status stays 0
                // and DoSaveEntity returns before any write.
                objRes.Msg = "积分转储兑现规则必须大于0";
                return objRes;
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
            // Joins each time-of-day string to today's date and returns false when the two
            // intervals overlap, true otherwise; a string Convert.ToDateTime cannot parse throws.
            string strToDateNowTime = System.DateTime.Now.ToString("yyyy-MM-dd");
            DateTime begintime1 = Convert.ToDateTime(strToDateNowTime + " " + begin1);
            DateTime endtime1 = Convert.ToDateTime(strToDateNowTime + " " + end1);


            DateTime begintime2 = Convert.ToDateTime(strToDateNowTime + " " + begin2);
            DateTime endtime2 = Convert.ToDateTime(strToDateNowTime + " " + end2);
            // Touching ends count as overlap: 09:00–10:00 against 10:00–11:00 returns false.
            if ((begintime1 <= begintime2 && endtime1 >= begintime2) || (begintime1 >= begintime2 && begintime1 <= endtime2))
            {
                return false;
            }

            return true;
        }
    }
}
