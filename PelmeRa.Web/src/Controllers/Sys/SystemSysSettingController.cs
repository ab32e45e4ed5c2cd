/*
 * Backs the system settings screen: it reads a fixed set of per-organization setting records into
 * a ViewSystemSysSetting for display, and writes back only the ones a user changed. GetLoadData
 * and DoSaveEntity both go through GetBaseSysSetting, which loads each key through
 * SysSettingBiz.Proxy.LoadByKey and turns the stored strings into 0/1 flags, raw text, or a list
 * of query-condition labels. DoSaveEntity first runs OnValidate, then loads the current values
 * again as a baseline, compares each submitted field with it, and for each difference saves the
 * setting and writes a log entry holding the old value. Some keys start extra work after saving:
 * the three decimal-place settings refresh a report format string, and the gift-ticket send time
 * starts a promotion job.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel.Sys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Web.Http;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Sys {
    /// <summary>
    /// 系统功能设置
    /// </summary>
    public class SystemSysSettingController : Page.BasePageController {
        /// <summary>
        /// Identifies this screen to BasePageController through this override; the value is a fixed
        /// string returned unchanged on every call.
        /// </summary>
        protected override string GetFuncId() {
            return "1201";
        }

        /// <summary>
        /// 初次加载时，读取需要显示的字段
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object GetLoadData() {
            // Dictionary rows of type NoStockFlag are requested with the always-true condition 1=1
            // and handed to the page as ShopTypeList without further filtering here.
            DataTable dtShopType = DictTableBiz.Proxy.GetDict("NoStockFlag", "1=1");
            #region 系统设置
            ViewSystemSysSetting system = GetBaseSysSetting();
            #endregion
            // The customer name is looked up with Sess.User.OrganNo, while GetBaseSysSetting uses
            // the user member; its Value goes to the page unchanged as SystemName.
            SysSetting systemNameSysSetting = SysSettingBiz.Proxy.LoadByKey("System_Customer_Name", Sess.User.OrganNo);
            string systemName = systemNameSysSetting.Value;
            // Fixed value sent to the page as QtyDecimalHandle; it is not read from any stored
            // setting.
            int qtyDecimalHandle = 5;
            // Anonymous object returned to the page, combining the dictionary table, the full
            // settings view, the customer name and the constant above.
            return new
            {
                ShopTypeList = dtShopType,
                System = system,
                SystemName = systemName,
                QtyDecimalHandle = qtyDecimalHandle
            };
        }
        /// <summary>
        /// 获取系统功能设置界面上方的值
        /// </summary>
        /// <returns></returns>
        public ViewSystemSysSetting GetBaseSysSetting() {
            // Fields whose key has no stored record keep the defaults that ViewSystemSysSetting
            // gives them, because every assignment below sits behind a null check.
            ViewSystemSysSetting system = new ViewSystemSysSetting();
            // Each lookup is keyed by setting id plus the current user's OrganNo, so the values
            // shown belong to that organization.
            SysSetting s1 = SysSettingBiz.Proxy.LoadByKey("System_Sheet_ApprovePrompt", user.OrganNo);
            // Flag settings map the exact string "1" to 1 and anything else, such as "0", "" or
            // "true", to 0; the same rule is repeated for every switch-style key below.
            if (s1 != null)
                system.System_Sheet_ApprovePrompt = s1.Value == "1" ? 1 : 0;
            SysSetting s2 = SysSettingBiz.Proxy.LoadByKey("System_Sheet_PrintCheck", user.OrganNo);
            if (s2 != null)
                system.System_Sheet_PrintCheck = s2.Value == "1" ? 1 : 0;
            SysSetting s3 = SysSettingBiz.Proxy.LoadByKey("System_Sheet_NoRepeatItem", user.OrganNo);
            if (s3 != null)
                system.System_Sheet_NoRepeatItem = s3.Value == "1" ? 1 : 0;
            SysSetting s4 = SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", user.OrganNo);
            if (s4 != null)
                system.System_Sheet_RepeatItemAutoMerge = s4.Value == "1" ? 1 : 0;
            SysSetting s5 = SysSettingBiz.Proxy.LoadByKey("SysTem_EnterToNextRow", user.OrganNo);
            if (s5 != null)
                system.SysTem_EnterToNextRow = s5.Value == "1" ? 1 : 0;
            SysSetting s6 = SysSettingBiz.Proxy.LoadByKey("System_Sheet_QueryItemConditions", user.OrganNo);
            // Starts empty so that a missing record is handled the same way as a stored empty
            // string by the padding step that follows.
            string sys6Value = "";
            if (s6 != null)
                sys6Value = s6.Value;
            // Pads to five characters with '1', so absent positions count as enabled: a missing
            // record gives "11111" and all five conditions, while a stored "10" becomes "10111"
            // and drops only the barcode condition. Longer strings are not cut; characters past
            // the fifth are simply never read.
            sys6Value = sys6Value.PadRight(5, '1');

            // Each position of the five-character mask maps to one label in a fixed order (item
            // code, barcode, item name, mnemonic code, third-party code), and DoSaveEntity
            // rebuilds the mask in that same order, so the two lists must change together.
            system.System_Sheet_QueryItemConditions = new List<string>();
            if (sys6Value.Substring(0, 1) == "1") system.System_Sheet_QueryItemConditions.Add("商品编码");
            if (sys6Value.Substring(1, 1) == "1") system.System_Sheet_QueryItemConditions.Add("条码");
            if (sys6Value.Substring(2, 1) == "1") system.System_Sheet_QueryItemConditions.Add("商品名称");
            if (sys6Value.Substring(3, 1) == "1") system.System_Sheet_QueryItemConditions.Add("助记码");
            if (sys6Value.Substring(4, 1) == "1") system.System_Sheet_QueryItemConditions.Add("第三方编码");

            SysSetting s7 = SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemMergePrint", user.OrganNo);
            if (s7 != null)
                system.System_Sheet_RepeatItemMergePrint = s7.Value == "1" ? 1 : 0;
            SysSetting s8 = SysSettingBiz.Proxy.LoadByKey("System_Sheet_RedFlag", user.OrganNo);
            if (s8 != null)
                system.System_Sheet_RedFlag = s8.Value == "1" ? 1 : 0;
            SysSetting s9 = SysSettingBiz.Proxy.LoadByKey("System_Auto_CombineSplit", user.OrganNo);
            if (s9 != null)
                system.System_Auto_CombineSplit = s9.Value == "1" ? 1 : 0;
            SysSetting s10 = SysSettingBiz.Proxy.LoadByKey("System_Business_Instead", user.OrganNo);
            if (s10 != null)
                system.System_Business_Instead = s10.Value == "1" ? 1 : 0;
            SysSetting s11 = SysSettingBiz.Proxy.LoadByKey("System_Print_IsBarcode", user.OrganNo);
            if (s11 != null)
                system.System_Print_IsBarcode = s11.Value == "1" ? 1 : 0;
            SysSetting s12 = SysSettingBiz.Proxy.LoadByKey("BigFont_Flag", user.OrganNo);
            if (s12 != null)
                system.BigFont_Flag = s12.Value == "1" ? 1 : 0;
            SysSetting s13 = SysSettingBiz.Proxy.LoadByKey("System_CopyItemQty", user.OrganNo);
            if (s13 != null)
                system.System_CopyItemQty = s13.Value == "1" ? 1 : 0;
            SysSetting system_ReportBranchSelect = SysSettingBiz.Proxy.LoadByKey("System_ReportBranchSelect", user.OrganNo);
            if (system_ReportBranchSelect != null)
                system.System_ReportBranchSelect = system_ReportBranchSelect.Value == "1" ? 1 : 0;
            SysSetting system_Quantity_DecimalAdjuste = SysSettingBiz.Proxy.LoadByKey("System_Quantity_DecimalAdjuste", user.OrganNo);
            // Decimal-place, stock alert, day-count and duration settings are copied as raw
            // strings with no conversion, and DoSaveEntity compares them as strings too.
            if (system_Quantity_DecimalAdjuste != null)
                system.System_Quantity_DecimalAdjuste = system_Quantity_DecimalAdjuste.Value;
            SysSetting system_Price_DecimalAdujste = SysSettingBiz.Proxy.LoadByKey("System_Price_DecimalAdjuste", user.OrganNo);
            if (system_Price_DecimalAdujste != null)
                system.System_Price_DecimalAdjuste = system_Price_DecimalAdujste.Value;
            SysSetting system_Amount_DecimalAdjuste = SysSettingBiz.Proxy.LoadByKey("System_Amount_DecimalAdjuste", user.OrganNo);
            if (system_Amount_DecimalAdjuste != null){
                system.System_Amount_DecimalAdjuste = system_Amount_DecimalAdjuste.Value;
            }

            SysSetting system_Stock_NegativeAlert = SysSettingBiz.Proxy.LoadByKey("System_Stock_NegativeAlert", user.OrganNo);
            if (system_Stock_NegativeAlert != null)
                system.System_Stock_NegativeAlert = system_Stock_NegativeAlert.Value;
            SysSetting system_Retail_RecentSalesDay = SysSettingBiz.Proxy.LoadByKey("System_Retail_RecentSalesDay", user.OrganNo);
            if (system_Retail_RecentSalesDay != null)
                system.System_Retail_RecentSalesDay = system_Retail_RecentSalesDay.Value;
            SysSetting system_Sheet_QueryDuration = SysSettingBiz.Proxy.LoadByKey("System_Sheet_QueryDuration", user.OrganNo);
            if (system_Sheet_QueryDuration != null)
                system.System_Sheet_QueryDuration = system_Sheet_QueryDuration.Value;
            SysSetting system_Report_QueryDuration = SysSettingBiz.Proxy.LoadByKey("System_Report_QueryDuration", user.OrganNo);
            if (system_Report_QueryDuration != null)
                system.System_Report_QueryDuration = system_Report_QueryDuration.Value;
            SysSetting system_Spfb_VipClsId = SysSettingBiz.Proxy.LoadByKey("System_OnlineShoppingMall_VipClsId", user.OrganNo);
            // Besides the stored class id, the page gets the class name: when the id is non-empty
            // the VIP class record is loaded and its Name copied, and an empty id leaves the name
            // field at its default.
            if (system_Spfb_VipClsId != null) {
                system.System_OnlineShoppingMall_VipClsId = system_Spfb_VipClsId.Value;
                if (!string.IsNullOrEmpty(system_Spfb_VipClsId.Value)) {
                    system.System_OnlineShoppingMall_VipClsName = VipClsBiz.Proxy.Load(system_Spfb_VipClsId.Value).Name;
                }
            }
            //外卖默认商品
            SysSetting system_evtatixDefaultItem = SysSettingBiz.Proxy.LoadByKey("EvtatixDefaultItem", user.OrganNo);
            // Same pattern as the VIP class: the stored item id is shown along with the item's
            // Name, which is looked up through ItemBiz only when the id is non-empty.
            if (system_evtatixDefaultItem != null) {
                system.EvtatixDefaultItem = system_evtatixDefaultItem.Value;
                if (!string.IsNullOrEmpty(system_evtatixDefaultItem.Value)) {
                    system.EvtatixDefaultItemName = ItemBiz.Proxy.Load(system_evtatixDefaultItem.Value).Name;
                }
            }
            //外卖订单平台配送，自动送货完成
            SysSetting system_EvtatixAutoDeliveryCompleted = SysSettingBiz.Proxy.LoadByKey("EvtatixAutoDeliveryCompleted", user.OrganNo);
            if (system_EvtatixAutoDeliveryCompleted != null) {
                system.EvtatixAutoDeliveryCompleted = system_EvtatixAutoDeliveryCompleted.Value == "1" ? 1 : 0;
            }
            //定向发券时间
            SysSetting system_GiftTicket_SendTime = SysSettingBiz.Proxy.LoadByKey("System_GiftTicket_SendTime", user.OrganNo);
            if (system_GiftTicket_SendTime != null) {
                system.System_GiftTicket_SendTime = system_GiftTicket_SendTime.Value;
            }
            //system_Project_Name 系统名称
            SysSetting system_Project_Name = SysSettingBiz.Proxy.LoadByKey("System_Project_Name", user.OrganNo);
            if (system_Project_Name != null) {
                system.System_Project_Name = system_Project_Name.Value;
            }
            //蛙笑后台外网地址(用于微信店务通显示商品图片)
            SysSetting system_Application_Url = SysSettingBiz.Proxy.LoadByKey("System_Application_Url", user.OrganNo);
            if (system_Application_Url != null) {
                system.System_Application_Url = system_Application_Url.Value;
            }
            // Password expiry and reminder day counts are kept as the stored strings; no numeric
            // conversion happens when they are loaded.
            SysSetting system_Password_ExpirationDays = SysSettingBiz.Proxy.LoadByKey("System_Password_ExpirationDays", user.OrganNo);
            if (system_Password_ExpirationDays != null) {
                system.System_Password_ExpirationDays = system_Password_ExpirationDays.Value;
            }

            SysSetting system_Password_RemindDays = SysSettingBiz.Proxy.LoadByKey("System_Password_RemindDays", user.OrganNo);
            if (system_Password_RemindDays != null) {
                system.System_Password_RemindDays = system_Password_RemindDays.Value;
            }

            //启用门店同步外卖商品到享钱聚合外卖
            SysSetting system_EvtatixItemTransferToEvtatix = SysSettingBiz.Proxy.LoadByKey("EvtatixItemTransferToEvtatix", user.OrganNo);
            if (system_EvtatixItemTransferToEvtatix != null) {
                system.EvtatixItemTransferToEvtatix = system_EvtatixItemTransferToEvtatix.Value == "1" ? 1 : 0;
            }
            return system;
        }

        [HttpPost]
        public ObjResult DoSaveEntity(ViewSystemSysSetting entity) {
            // Validation runs before anything else; on failure its ObjResult, with Status 0 and a
            // message, goes straight back to the caller and no setting is saved.
            ObjResult ret = OnValidate(entity);
            if (ret.Status != 1)
                return ret;
            // Operation label attached to every log entry written by this save, grouping them as
            // system-settings changes.
            string operateTypeName = "系统设置";

            // Reloads the stored values as the baseline for change detection, so each comparison
            // below is against what is stored for this organization now, not against what the page
            // loaded earlier.
            ViewSystemSysSetting sys_base = GetBaseSysSetting();

            // One SysSetting object is reused for every key: Id, Name and Value are overwritten
            // before each comparison and save, so each block must set all three before calling
            // SaveSet or it would write the previous key's data.
            SysSetting sysSet = new SysSetting();
            sysSet.Id = "System_Sheet_ApprovePrompt";
            sysSet.Name = "单据保存后立即提示审核";
            // Flags are stored as "1" or "0"; the setting is saved and logged only when the
            // submitted flag differs from the baseline, with the baseline flag as the old value.
            // For example, baseline 0 and submitted 1 saves "1" and logs "0" as the previous
            // value.
            sysSet.Value = entity.System_Sheet_ApprovePrompt == 1 ? "1" : "0";
            //日志
            if (sys_base.System_Sheet_ApprovePrompt != entity.System_Sheet_ApprovePrompt) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                // InsertLog receives the setting carrying the new value, the old value as a string
                // and the operation label shared by every entry in this method.
                Share.InsertLog(sysSet, sys_base.System_Sheet_ApprovePrompt == 1 ? "1" : "0", operateTypeName);
            }

            sysSet.Id = "System_Sheet_PrintCheck";
            sysSet.Name = "单据审核后才能打印";
            sysSet.Value = entity.System_Sheet_PrintCheck == 1 ? "1" : "0";
            if (sys_base.System_Sheet_PrintCheck != entity.System_Sheet_PrintCheck) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Sheet_PrintCheck == 1 ? "1" : "0", operateTypeName);
            }

            sysSet.Id = "System_Sheet_NoRepeatItem";
            sysSet.Name = "单据不允许商品重复（单价、单位相同）";
            sysSet.Value = entity.System_Sheet_NoRepeatItem == 1 ? "1" : "0";
            if (sys_base.System_Sheet_NoRepeatItem != entity.System_Sheet_NoRepeatItem) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Sheet_NoRepeatItem == 1 ? "1" : "0", operateTypeName);
            }

            sysSet.Id = "System_Sheet_RepeatItemAutoMerge";
            sysSet.Name = "单据录入时重复商品自动合并（单价、单位相同）";
            sysSet.Value = entity.System_Sheet_RepeatItemAutoMerge == 1 ? "1" : "0";
            if (sys_base.System_Sheet_RepeatItemAutoMerge != entity.System_Sheet_RepeatItemAutoMerge) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Sheet_RepeatItemAutoMerge == 1 ? "1" : "0", operateTypeName);
            }

            sysSet.Id = "SysTem_EnterToNextRow";
            sysSet.Name = "单据录入商品回车时，带出商品后，自动跳到下一行";
            sysSet.Value = entity.SysTem_EnterToNextRow == 1 ? "1" : "0";
            if (sys_base.SysTem_EnterToNextRow != entity.SysTem_EnterToNextRow) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.SysTem_EnterToNextRow == 1 ? "1" : "0", operateTypeName);
            }
            sysSet.Id = "System_Sheet_QueryItemConditions";
            sysSet.Name = "单据录入支持检索条件";
            // The raw stored string, not the padded mask built in GetBaseSysSetting, is the
            // comparison base here, so a stored "10" against a rebuilt "10111" counts as a change
            // and is saved even when the screen showed the same choices.
            string str = SysSettingBiz.Proxy.LoadByKey("System_Sheet_QueryItemConditions", user.OrganNo).Value;
            string newStr = "";
            // Rebuilds the five-character mask from the submitted labels in the order
            // GetBaseSysSetting reads it; Contains needs the exact label text, so a label worded
            // any other way counts as unchecked. Submitting only 条码 and 商品名称 gives "01100".
            newStr += entity.System_Sheet_QueryItemConditions.Contains("商品编码") ? "1" : "0";
            newStr += entity.System_Sheet_QueryItemConditions.Contains("条码") ? "1" : "0";
            newStr += entity.System_Sheet_QueryItemConditions.Contains("商品名称") ? "1" : "0";
            newStr += entity.System_Sheet_QueryItemConditions.Contains("助记码") ? "1" : "0";
            newStr += entity.System_Sheet_QueryItemConditions.Contains("第三方编码") ? "1" : "0";

            sysSet.Value = newStr;
            // Saves and logs only when the rebuilt mask differs from the stored string.
            if (str != newStr) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, newStr, operateTypeName);
            }

            sysSet.Id = "System_Sheet_RepeatItemMergePrint";
            sysSet.Name = "单据打印时重复商品合并打印";
            sysSet.Value = entity.System_Sheet_RepeatItemMergePrint == 1 ? "1" : "0";
            if (sys_base.System_Sheet_RepeatItemMergePrint != entity.System_Sheet_RepeatItemMergePrint) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Sheet_RepeatItemMergePrint == 1 ? "1" : "0", operateTypeName);
            }

            sysSet.Id = "System_Sheet_RedFlag";
            sysSet.Name = "允许红冲";
            sysSet.Value = entity.System_Sheet_RedFlag == 1 ? "1" : "0";
            if (sys_base.System_Sheet_RedFlag != entity.System_Sheet_RedFlag) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Sheet_RedFlag == 1 ? "1" : "0", operateTypeName);
            }

            sysSet.Id = "System_CopyItemQty";
            sysSet.Name = "复制商品时复制商品的数量";
            sysSet.Value = entity.System_CopyItemQty == 1 ? "1" : "0";
            if (sys_base.System_CopyItemQty != entity.System_CopyItemQty) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_CopyItemQty == 1 ? "1" : "0", operateTypeName);
            }
            sysSet.Id = "System_ReportBranchSelect";
            sysSet.Name = "报表查询时，选择上级机构可以将下级机构数据查出来";
            sysSet.Value = entity.System_ReportBranchSelect == 1 ? "1" : "0";
            if (sys_base.System_ReportBranchSelect != entity.System_ReportBranchSelect) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_ReportBranchSelect == 1 ? "1" : "0", operateTypeName);
            }
            sysSet.Id = "System_Quantity_DecimalAdjuste";
            sysSet.Name = "单据中数量小数位";
            // Decimal-place settings are stored as the submitted string as is; OnValidate does not
            // check them.
            sysSet.Value = entity.System_Quantity_DecimalAdjuste;
            if (sys_base.System_Quantity_DecimalAdjuste != entity.System_Quantity_DecimalAdjuste) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                // After a changed quantity precision is saved, the report format string for "Qty"
                // is refreshed; the price and amount blocks below do the same with "Price" and
                // "Amt".
                SysSettingBiz.Proxy.UpdateReportFormatString("Qty");
                Share.InsertLog(sysSet, sys_base.System_Quantity_DecimalAdjuste, operateTypeName);
            }

            sysSet.Id = "System_Price_DecimalAdjuste";
            sysSet.Name = "单据中单价小数位";
            sysSet.Value = entity.System_Price_DecimalAdjuste;
            var sys = SysSettingBiz.Proxy.LoadByKey("System_Price_DecimalAdjuste", user.OrganNo);
            if (sys_base.System_Price_DecimalAdjuste != entity.System_Price_DecimalAdjuste) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                SysSettingBiz.Proxy.UpdateReportFormatString("Price");
                Share.InsertLog(sysSet, sys_base.System_Price_DecimalAdjuste, operateTypeName);
            }

            sysSet.Id = "System_Amount_DecimalAdjuste";
            sysSet.Name = "单据中金额小数位";
            sysSet.Value = entity.System_Amount_DecimalAdjuste;
            if (sys_base.System_Amount_DecimalAdjuste != entity.System_Amount_DecimalAdjuste) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                // The amount precision change refreshes the "Amt" format string between saving and
                // logging, in the same order as the quantity and price blocks.
                SysSettingBiz.Proxy.UpdateReportFormatString("Amt");
                Share.InsertLog(sysSet, sys_base.System_Amount_DecimalAdjuste, operateTypeName);
            }
            sysSet.Id = "System_Auto_CombineSplit";
            sysSet.Name = "系统自动组合拆分商品";
            sysSet.Value = entity.System_Auto_CombineSplit == 1 ? "1" : "0";
            if (sys_base.System_Auto_CombineSplit != entity.System_Auto_CombineSplit) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Auto_CombineSplit == 1 ? "1" : "0", operateTypeName);
            }
            sysSet.Id = "System_Business_Instead";
            sysSet.Name = "允许为其它机构代做业务";
            sysSet.Value = entity.System_Business_Instead == 1 ? "1" : "0";
            if (sys_base.System_Business_Instead != entity.System_Business_Instead) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Business_Instead == 1 ? "1" : "0", operateTypeName);
            }
            sysSet.Id = "System_Stock_NegativeAlert";
            sysSet.Name = "负库存出库";
            sysSet.Value = entity.System_Stock_NegativeAlert;
            // Text settings are compared with ordinary string equality against the baseline, so
            // even a difference only in case or spacing counts as a change and is saved and
            // logged.
            if (sys_base.System_Stock_NegativeAlert != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Stock_NegativeAlert, operateTypeName);
            }
            sysSet.Id = "System_Retail_RecentSalesDay";
            sysSet.Name = "统计销售的天数";
            sysSet.Value = entity.System_Retail_RecentSalesDay;
            if (sys_base.System_Retail_RecentSalesDay != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Retail_RecentSalesDay, operateTypeName);
            }
            sysSet.Id = "System_Sheet_QueryDuration";
            sysSet.Name = "单据查询缺省日期跨度";
            sysSet.Value = entity.System_Sheet_QueryDuration;
            if (sys_base.System_Sheet_QueryDuration != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Sheet_QueryDuration, operateTypeName);
            }
            sysSet.Id = "System_Report_QueryDuration";
            sysSet.Name = "报表查询缺省日期跨度";
            sysSet.Value = entity.System_Report_QueryDuration;
            if (sys_base.System_Report_QueryDuration != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Report_QueryDuration, operateTypeName);
            }
            //网上商城会员默认类别
            sysSet.Id = "System_OnlineShoppingMall_VipClsId";
            sysSet.Name = "网上商城会员默认类别";
            // Only the class id is saved; the class name loaded for display is not written back.
            sysSet.Value = entity.System_OnlineShoppingMall_VipClsId;
            if (sys_base.System_OnlineShoppingMall_VipClsId != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_OnlineShoppingMall_VipClsId, operateTypeName);
            }
            //外卖默认商品 
            sysSet.Id = "EvtatixDefaultItem";
            sysSet.Name = "外卖默认商品";
            sysSet.Value = entity.EvtatixDefaultItem;
            // Only the item id is saved; the item name shown on the page comes from a lookup at
            // load time and is not stored.
            if (sys_base.EvtatixDefaultItem != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.EvtatixDefaultItem, operateTypeName);
            }

            //外卖订单平台配送，自动送货完成 
            sysSet.Id = "EvtatixAutoDeliveryCompleted";
            sysSet.Name = "外卖订单平台配送，自动送货完成";
            sysSet.Value = entity.EvtatixAutoDeliveryCompleted == 1 ? "1" : "0";
            if (sys_base.EvtatixAutoDeliveryCompleted != entity.EvtatixAutoDeliveryCompleted) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.EvtatixAutoDeliveryCompleted == 1 ? "1" : "0", operateTypeName);
            }

            // 蛙笑后台外网地址(用于微信店务通显示商品图片)
            sysSet.Id = "System_Application_Url";
            sysSet.Name = "蛙笑后台外网地址(用于微信店务通显示商品图片)";
            sysSet.Value = entity.System_Application_Url;
            if (sys_base.System_Application_Url != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Application_Url, operateTypeName);
            }
            //打印零售单条码
            sysSet.Id = "System_Print_IsBarcode";
            sysSet.Name = "打印零售单条码";
            sysSet.Value = (entity.System_Print_IsBarcode == 1 ? "1" : "0");
            // These two flags are compared in their stored "1"/"0" form rather than as integers,
            // so a submitted value other than 0 or 1 is stored as "0" and counts as a change only
            // when the baseline is 1.
            if ((sys_base.System_Print_IsBarcode == 1 ? "1" : "0") != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Print_IsBarcode == 1 ? "1" : "0", operateTypeName);
            }
            //启用大号字体
            sysSet.Id = "BigFont_Flag";
            sysSet.Name = "表格启用大号字体";
            sysSet.Value = (entity.BigFont_Flag == 1 ? "1" : "0");
            if ((sys_base.BigFont_Flag == 1 ? "1" : "0") != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.BigFont_Flag == 1 ? "1" : "0", operateTypeName);
            }

            //定向发券时间
            sysSet.Id = "System_GiftTicket_SendTime";
            sysSet.Name = "定向发券时间";
            sysSet.Value = entity.System_GiftTicket_SendTime;
            if (sys_base.System_GiftTicket_SendTime != entity.System_GiftTicket_SendTime) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_GiftTicket_SendTime, operateTypeName);
                // A changed send time also starts ExecPromotionSendGiftJob, after the new value
                // has been saved and logged.
                SysSettingBiz.Proxy.ExecPromotionSendGiftJob();
            }

            sysSet.Id = "System_Project_Name";
            sysSet.Name = "系统名称";
            sysSet.Value = entity.System_Project_Name;
            if (sys_base.System_Project_Name != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Project_Name, operateTypeName);
            }



            // Password day counts are saved as the submitted strings; OnValidate checks neither of
            // them.
            sysSet.Id = "System_Password_ExpirationDays";
            sysSet.Name = "用户密码强制多少天过期，过期";
            sysSet.Value = entity.System_Password_ExpirationDays;
            if (sys_base.System_Password_ExpirationDays != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Password_ExpirationDays, operateTypeName);
            }

            sysSet.Id = "System_Password_RemindDays";
            sysSet.Name = "用户密码强制过期后多少天前开始提醒";
            sysSet.Value = entity.System_Password_RemindDays;
            if (sys_base.System_Password_RemindDays != sysSet.Value) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.System_Password_RemindDays, operateTypeName);
            }

            //启用门店同步外卖商品到享钱聚合外卖
            sysSet.Id = "EvtatixItemTransferToEvtatix";
            sysSet.Name = "启用门店同步外卖商品到享钱聚合外卖";
            // Last key handled; its flag follows the same 0/1 mapping and change check as the
            // other switches.
            sysSet.Value = entity.EvtatixItemTransferToEvtatix == 1 ? "1" : "0";
            if (sys_base.EvtatixItemTransferToEvtatix != entity.EvtatixItemTransferToEvtatix) {
                SysSettingBiz.Proxy.SaveSet(sysSet);
                Share.InsertLog(sysSet, sys_base.EvtatixItemTransferToEvtatix == 1 ? "1" : "0", operateTypeName);
            }
            // On success the submitted entity is echoed back in Data, with the Status of 1 that
            // OnValidate set.
            ret.Data = entity;
            return ret;
        }

        /// <summary>
        /// Returns an ObjResult whose Status is 1 when the submitted settings may be saved, and 0
        /// with a message otherwise; DoSaveEntity returns that result unchanged on failure.
        /// </summary>
        protected ObjResult OnValidate(ViewSystemSysSetting entity) {
            ObjResult ret = new ObjResult();
            // Status starts at 0 and is raised to 1 only after the check passes, so the early
            // return reports failure. The one rule limits the recent-sales day count, converted by
            // BaseUtil.VarToFloat, to at most 30: "30" passes, while "31" returns with the
            // message.
            ret.Status = 0;
            //统计销售天数不能大于30天
            if (BaseUtil.VarToFloat(entity.System_Retail_RecentSalesDay, 2) > 30) {
                ret.Msg = "统计销售天数不得大于30天。";
                return ret;
            }
            ret.Status = 1;
            return ret;
        }
    }
}
