/*
 * Backs the league system-settings page by loading price-type choices and four stored settings,
 * and by saving only the settings that changed. GetLoadData filters the price-type lists by the
 * current user's hide flags and attaches the current values from GetBaseSysSetting. DoSaveEntity
 * reloads those values and compares each one with the posted value. For each changed setting it
 * writes the new value and a log entry that carries the old value. Settings are read by key
 * together with user.OrganNo.
 */
using MireLio.BLL;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel.Sys;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace PelmeRa.Web.Controllers.League
{
    public class LeagueSysSettingController : BasePageController
    {

        protected override string GetFuncId()
        {
            return "1501";
        }


        #region 系统设置

        /// <summary>
        /// 获取基础数据
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object GetLoadData()
        {

            var priceList = DictBiz.Proxy.ListLeaguePriceType();
            // Entries are dropped by exact display-name match; the delivery-price flag filters
            // both lists, while the cost-price flag filters only the first.
            if (Sess.User.HideCostPriceFlag)
                priceList = priceList.Where(a => a.Name != "成本价".ToString()).ToList();

            if (Sess.User.HideDeliveryPriceFlag)
                priceList = priceList.Where(a => a.Name != "配送价".ToString()).ToList();


            var LeagueSheetPriceTypeList = DictBiz.Proxy.ListLeagueSheetPriceType();
            if (Sess.User.HideDeliveryPriceFlag)
                LeagueSheetPriceTypeList = LeagueSheetPriceTypeList.Where(a => a.Name != "配送价".ToString()).ToList();


           

            var baseSetting = GetBaseSysSetting();
            return new
            {
                PriceType = priceList,
                LeagueSheetPriceType = LeagueSheetPriceTypeList,
                SysSet = baseSetting
            };
        }

        /// <summary>
        /// 取系统基础设置
        /// </summary>
        /// <returns></returns>
        public ViewLeagueSysSetting GetBaseSysSetting()
        {
            var setting = new ViewLeagueSysSetting();

            // A missing key leaves the field at its ViewLeagueSysSetting default.
            var priceTypeSetting = SysSettingBiz.Proxy.LoadByKey("League_Price_Type", user.OrganNo);
            if (priceTypeSetting != null)
            {
                setting.League_Price_Type = priceTypeSetting.Value;
            }

            var sheetPriceTypeSetting = SysSettingBiz.Proxy.LoadByKey("LeagueSheetPriceType", user.OrganNo);
            if (sheetPriceTypeSetting != null)
            {
                setting.LeagueSheetPriceType = sheetPriceTypeSetting.Value;
            }

            var creditLineSetting = SysSettingBiz.Proxy.LoadByKey("ssLeague_Branch_CreditLine_Manage", user.OrganNo);
            if (creditLineSetting != null)
            {
                // Stored text maps to 1 only when it is exactly "1"; any other value, e.g. "true",
                // becomes 0.
                setting.ssLeague_Branch_CreditLine_Manage = creditLineSetting.Value == "1" ? 1 : 0;
            }

            var ssSystem_HideSupplierFlag = SysSettingBiz.Proxy.LoadByKey("System_HideSupplierFlag", user.OrganNo);
            if (ssSystem_HideSupplierFlag != null)
            {
                setting.System_HideSupplierFlag = ssSystem_HideSupplierFlag.Value == "1" ? 1 : 0;
            }

            return setting;
        }




        /// <summary>
        /// 保存基础数据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [System.Web.Http.AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(ViewLeagueSysSetting entity)
        {
            var result = OnValidate(entity);
            string ModuleName = "系统设置";
            // Current values are read before any save, so each posted field is compared against
            // what is stored and the old value can be logged.
            var sysSet = GetBaseSysSetting();
            // One SysSetting instance is reused for all four keys; Id, Name and Value are
            // overwritten before each save.
            SysSetting set = new SysSetting();

            set.Id = "League_Price_Type";
            set.Name = "加盟基准价";
            set.Value = entity.League_Price_Type;
            // Plain string comparison; a stored null differs from any non-null posted value, so
            // that key is written and logged.
            if (sysSet.League_Price_Type != entity.League_Price_Type)
            {
                SysSettingBiz.Proxy.SaveSet(set);
                PelmeRa.Web.Share.InsertLog(set, sysSet.League_Price_Type, ModuleName);
            }

            set.Id = "LeagueSheetPriceType";
            set.Name = "门店业务单据显示价格";
            set.Value = entity.LeagueSheetPriceType;
            if (sysSet.LeagueSheetPriceType != entity.LeagueSheetPriceType)
            {
                SysSettingBiz.Proxy.SaveSet(set);
                PelmeRa.Web.Share.InsertLog(set, sysSet.LeagueSheetPriceType, ModuleName);
            }

            set.Id = "ssLeague_Branch_CreditLine_Manage";
            set.Name = "加盟商信用额度控制";
            set.Value = entity.ssLeague_Branch_CreditLine_Manage == 1 ? "1" : "0";
            // The flags are compared as ints, e.g. stored 0 and posted 1 saves "1" and logs "0" as
            // the previous value.
            if (sysSet.ssLeague_Branch_CreditLine_Manage != entity.ssLeague_Branch_CreditLine_Manage)
            {
                SysSettingBiz.Proxy.SaveSet(set);
                PelmeRa.Web.Share.InsertLog(set, sysSet.ssLeague_Branch_CreditLine_Manage == 1 ? "1" : "0", ModuleName);
            }


            set.Id = "System_HideSupplierFlag";
            set.Name = "加盟用户登录时，屏蔽报表中的供应商信息";
            set.Value = entity.System_HideSupplierFlag == 1 ? "1" : "0";
            if (sysSet.System_HideSupplierFlag != entity.System_HideSupplierFlag)
            {
                SysSettingBiz.Proxy.SaveSet(set);
                PelmeRa.Web.Share.InsertLog(set, sysSet.System_HideSupplierFlag == 1 ? "1" : "0", ModuleName);
            }


            // The posted entity is returned as Data unchanged.
            result.Data = entity;
            return result;
        }

        /// <summary>
        /// 数据验证
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected ObjResult OnValidate(ViewLeagueSysSetting entity)
        {
            // Status ends at 1 for every input.
            var result = new ObjResult();
            result.Status = 0;

            result.Status = 1;
            return result;
        }


        #endregion
    }
}
