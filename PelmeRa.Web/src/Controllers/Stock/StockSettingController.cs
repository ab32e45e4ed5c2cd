/*
 * Reads and writes three stock-related system settings for the current user's organisation, and
 * logs each change. GetLoadData returns the current values through GetBaseSysSetting. DoSaveEntity
 * loads the same values first, then for each of the three keys saves and logs only when the posted
 * value differs from the loaded one. One SysSetting object is reused for all three saves, with its
 * Id, Name and Value changed between keys, and InsertLog records the old and new value along with
 * the session user's details.
 */
using System;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel;

namespace PelmeRa.Web.Controllers.Stock
{
    public class StockSettingController : Page.BasePageController
    {
        /// <summary>
        /// The settings written in DoSaveEntity carry FuncId "0901", not this value.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0897";
        }

        /// <summary>
        /// 首次加载
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object GetLoadData()
        {
            return GetBaseSysSetting();
        }

        /// <summary>
        /// Each key is looked up for Sess.User.OrganNo. When no row is found, the matching property
        /// keeps its initial value, so an absent setting and an unset one look the same to the
        /// caller.
        /// </summary>
        public ViewStockSetting GetBaseSysSetting()
        {
            var viewStockSetting = new ViewStockSetting();
            //差异行数处理设置
            var stock_NoStockTakingItemDisposeWay = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Stock_NoStockTakingItemDisposeWay", Sess.User.OrganNo);
            if (stock_NoStockTakingItemDisposeWay != null)
            {
                viewStockSetting.Stock_NoStockTakingItemDisposeWay = stock_NoStockTakingItemDisposeWay.Value;
            }
            //出清快速盘点审核后自动生成配退单
            var clearOutStocktakingToDeliveryReturning = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("ClearOutStocktakingToDeliveryReturning", Sess.User.OrganNo);
            if (clearOutStocktakingToDeliveryReturning != null)
            {
                viewStockSetting.ClearOutStocktakingToDeliveryReturning = clearOutStocktakingToDeliveryReturning.Value;
            }
            //营业间盘点
            var System_Stock_BusinessInventory = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_BusinessInventory", Sess.User.OrganNo);
            if (System_Stock_BusinessInventory != null)
            {
                viewStockSetting.System_Stock_BusinessInventory = System_Stock_BusinessInventory.Value;
            }

            return viewStockSetting;
        }

        [AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(ViewStockSetting entity)
        {
            var retVal = new ObjResult();
            retVal.Status = 0;
            // This snapshot is taken before any save. It is used both to skip unchanged keys and
            // as the old value written to the log.
            var cacheSet = GetBaseSysSetting();
            try
            {
                //差异行数处理设置
                var stock_NoStockTakingItemDisposeWay = new SysSetting();
                // FuncId is set only here, so the two later settings inherit it through the reused
                // object.
                stock_NoStockTakingItemDisposeWay.FuncId = "0901";
                stock_NoStockTakingItemDisposeWay.Id = "Stock_NoStockTakingItemDisposeWay";
                stock_NoStockTakingItemDisposeWay.Name = "漏盘商品以零更新库存";
                stock_NoStockTakingItemDisposeWay.Value = entity.Stock_NoStockTakingItemDisposeWay;
                // Example: if the stored value is "1" and the posted value is "1", nothing is
                // saved or logged; if the posted value is "0", the setting is saved and the log
                // gets "原值:1;新值:0".
                if (cacheSet.Stock_NoStockTakingItemDisposeWay != stock_NoStockTakingItemDisposeWay.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(stock_NoStockTakingItemDisposeWay);
                    this.InsertLog(stock_NoStockTakingItemDisposeWay, cacheSet.Stock_NoStockTakingItemDisposeWay);
                }
                //出清快速盘点审核后自动生成配退单
                stock_NoStockTakingItemDisposeWay.Id = "ClearOutStocktakingToDeliveryReturning";
                stock_NoStockTakingItemDisposeWay.Name = "出清快速盘点审核后自动生成配退单";
                stock_NoStockTakingItemDisposeWay.Value = entity.ClearOutStocktakingToDeliveryReturning;
                if (cacheSet.ClearOutStocktakingToDeliveryReturning != stock_NoStockTakingItemDisposeWay.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(stock_NoStockTakingItemDisposeWay);
                    this.InsertLog(stock_NoStockTakingItemDisposeWay, cacheSet.ClearOutStocktakingToDeliveryReturning);
                }
                //营业间盘点
                stock_NoStockTakingItemDisposeWay.Id = "System_Stock_BusinessInventory";
                stock_NoStockTakingItemDisposeWay.Name = "营业间盘点";
                stock_NoStockTakingItemDisposeWay.Value = entity.System_Stock_BusinessInventory;
                if (cacheSet.System_Stock_BusinessInventory != stock_NoStockTakingItemDisposeWay.Value)
                {
                    EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(stock_NoStockTakingItemDisposeWay);
                    this.InsertLog(stock_NoStockTakingItemDisposeWay, cacheSet.System_Stock_BusinessInventory);
                }

                // Status becomes 1 only when all three steps finish. If an exception is thrown
                // partway, saves already made are not undone here, and the result carries Status 0
                // and the exception message.
                retVal.Status = 1;

            }
            catch (Exception ex)
            {
                retVal.Msg = ex.Message;
                retVal.Status = 0;

            }

            return retVal;
        }

        private void InsertLog(SysSetting ss, string StrOldValue)
        {
            SysLog log = new SysLog();
            // Missing session fields are logged as the literal text "null" rather than left empty.
            log.OperId = Sess.User.ID == null ? "null" : Sess.User.ID;
            log.OperName = Sess.User.Name == null ? "null" : Sess.User.Name;
            log.LoginIp = Sess.User.LoginIP == null ? "null" : Sess.User.LoginIP;
            log.BranchId = Sess.User.OrganNo == null ? "null" : Sess.User.OrganNo;
            log.LogType = "0";
            log.FuncName = "仓储设置-" + ss.Name;
            // Local time with milliseconds, stored as text.
            log.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // The old value comes from the snapshot taken before saving, and the new value from
            // the setting just saved.
            log.Description = "原值:" + StrOldValue + ";新值:" + ss.Value;

            EntityBiz<SysLogBiz, SysLog>.Proxy.Insert(log);
        }

    }
}
