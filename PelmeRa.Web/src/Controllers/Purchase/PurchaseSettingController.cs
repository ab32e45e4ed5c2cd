/*
 * Serves the purchase settings page: GetLoadData returns three dictionary tables and a
 * ViewPurchaseSetting filled by GetBaseSysSetting, and DoSaveEntity writes edits back.
 * GetBaseSysSetting reads each purchase key from SysSettingBiz for the current user's OrganNo,
 * turning flag values into 1 or 0 and copying text values as they are, and locks the
 * supplier-region and supplier-code fields when the system reports a positive count. DoSaveEntity
 * reloads the stored values as a baseline, rejects an auto-id layout longer than 20 characters,
 * then saves and logs each key only when the posted value differs from the stored one. It ends by
 * passing the custom properties to SaveProperty, which updates or inserts PurchaseProInfo
 * properties and keeps the report column mappings in step with them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.ViewModel.Purchase;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// Settings controller for the purchase module, built on the ListPageController base; it holds
    /// no fields of its own and reads and writes every value through the business-layer proxies.
    /// </summary>
    public class PurchaseSettingController : ListPageController
    {
        /// <summary>
        /// Returns the fixed function id "0203" to the ListPageController base for this page.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0203";
        }

        /// <summary>
        /// Answers a GET with everything the settings page needs at once: the option lists for
        /// region levels, region code length and supplier auto-id type, plus the current settings
        /// with the PurchaseProInfo custom properties attached.
        /// </summary>
        [System.Web.Http.HttpGet]
        public object GetLoadData()
        {
            // Each dictionary is fetched with the always-true condition "1=1", so no rows are
            // filtered out by the condition itself.
            DataTable dtRegionLevels = DictTableBiz.Proxy.GetDict("RegionLevels", "1=1");
            DataTable dtRegionLength = DictTableBiz.Proxy.GetDict("RegionLength", "1=1");
            DataTable dtSupplierAutoIdType = DictTableBiz.Proxy.GetDict("Purchase_Supplier_AutoId_Type", "1=1");
            // CustomData is not filled by GetBaseSysSetting, so it is attached here; DoSaveEntity
            // receives it back in the posted entity and hands it to SaveProperty.
            ViewPurchaseSetting model = GetBaseSysSetting();
            model.CustomData = this.GetCustomData();
            return new
            {
                RegionLevels = dtRegionLevels,
                RegionLength = dtRegionLength,
                Purchase_Supplier_AutoId_Type = dtSupplierAutoIdType,
                ViewPurchaseSetting = model
            };
        }



        /// <summary>
        /// Fetches the custom properties defined for the PurchaseProInfo table; the filter is
        /// passed as a fragment that begins with "and".
        /// </summary>
        private List<CustomProperty> GetCustomData()
        {
            return CustomPropertyBiz.Proxy.GetCustomProperty(" and a.TableName = 'PurchaseProInfo'");
        }

        /// <summary>
        /// Builds the settings view model from the stored values for the current user's OrganNo.
        /// DoSaveEntity also calls it to get the stored values it compares the posted ones against,
        /// so any key read here and written there must use the same key text and the same
        /// conversion on both sides.
        /// </summary>
        public ViewPurchaseSetting GetBaseSysSetting()
        {
            ViewPurchaseSetting model = new ViewPurchaseSetting();
            // A result of zero or less leaves the region levels and per-level length editable; any
            // positive result locks both, and the same rule drives the three supplier auto-id
            // fields below.
            if (SysSettingBiz.Proxy.IsnoSupplierRegion() <= 0)
            {
                model.Purchase_SupplierRegion_Levels_Enabled = true;
                model.SupplierRegionLength_Enabled = true;
            }
            else
            {
                model.Purchase_SupplierRegion_Levels_Enabled = false;
                model.SupplierRegionLength_Enabled = false;
            }

            if (SysSettingBiz.Proxy.InSupplier() <= 0)
            {
                model.Purchase_Supplier_AutoId_Enabled = true;
                model.Purchase_Supplier_AutoId_Type_Enabled = true;
                model.Purchase_Supplier_AutoId_Length_Enabled = true;
            }
            else
            {
                model.Purchase_Supplier_AutoId_Enabled = false;
                model.Purchase_Supplier_AutoId_Type_Enabled = false;
                model.Purchase_Supplier_AutoId_Length_Enabled = false;
            }

            // Each key follows one pattern: when LoadByKey returns null, the model property keeps
            // its default; when a row exists, only the exact text "1" gives 1, and "0", an empty
            // value or "true" all give 0.
            SysSetting setting = SysSettingBiz.Proxy.LoadByKey("Purchase_AllowUpdateUnitFactor", user.OrganNo);
            if (setting != null)
            {
                model.Purchase_AllowUpdateUnitFactor = setting.Value == "1" ? 1 : 0;
            }

            SysSetting setting1 = SysSettingBiz.Proxy.LoadByKey("Purchase_AutoPurchase_LowPricePriority", user.OrganNo);
            if (setting1 != null)
            {
                model.Purchase_AutoPurchase_LowPricePriority = setting1.Value == "1" ? 1 : 0;
            }

            // Region levels is a text setting, so the stored value is copied unchanged;
            // DoSaveEntity later parses it as an integer when supplier auto-id is on.
            SysSetting setting2 = SysSettingBiz.Proxy.LoadByKey("Purchase_SupplierRegion_Levels", user.OrganNo);
            if (setting2 != null)
            {
                model.Purchase_SupplierRegion_Levels = setting2.Value;
            }

            SysSetting setting5 = SysSettingBiz.Proxy.LoadByKey("Purchase_AutoPurchase_Self", user.OrganNo);
            if (setting5 != null)
            {
                model.Purchase_AutoPurchase_Self = setting5.Value == "1" ? 1 : 0;
            }

            // Same flag pattern as above; the short variable names carry no meaning beyond holding
            // each loaded row.
            SysSetting s5 = SysSettingBiz.Proxy.LoadByKey("Purchase_MoreBarcode_Display", user.OrganNo);
            if (s5 != null)
            {
                model.Purchase_MoreBarcode_Display = s5.Value == "1" ? 1 : 0;
            }

            SysSetting setting3 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_CalcPriceByAmt", user.OrganNo);
            if (setting3 != null)
            {
                model.Purchase_ReceivingNote_CalcPriceByAmt = setting3.Value == "1" ? 1 : 0;
            }

            SysSetting s1 = SysSettingBiz.Proxy.LoadByKey("Purchase_Update_Item_Supplier", user.OrganNo);
            if (s1 != null)
            {
                model.Purchase_Update_Item_Supplier = s1.Value == "1" ? 1 : 0;
            }

            SysSetting s2 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_UpdateUnitFactor", user.OrganNo);
            if (s2 != null)
            {
                model.Purchase_ReceivingNote_UpdateUnitFactor = s2.Value == "1" ? 1 : 0;
            }


            SysSetting s3 = SysSettingBiz.Proxy.LoadByKey("Purchase_UpdateSelfPrice_ByLastReceiveNote", user.OrganNo);
            if (s3 != null)
            {
                model.Purchase_UpdateSelfPrice_ByLastReceiveNote = s3.Value == "1" ? 1 : 0;
            }

            SysSetting s4 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_UpdateSupPrice", user.OrganNo);
            if (s4 != null)
            {
                model.Purchase_ReceivingNote_UpdateSupPrice = s4.Value == "1" ? 1 : 0;
            }

            SysSetting s6 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_AdjuctRetailPrice", user.OrganNo);
            if (s6 != null)
            {
                model.Purchase_ReceivingNote_AdjuctRetailPrice = s6.Value == "1" ? 1 : 0;
            }

            // Digits per region level, kept as text; together with the levels count and the serial
            // length it decides whether DoSaveEntity accepts an auto-id layout.
            SysSetting setting6 = SysSettingBiz.Proxy.LoadByKey("Purchase_SupplierRegion_LevelLength", user.OrganNo);
            if (setting6 != null)
            {
                model.Purchase_SupplierRegion_LevelLength = setting6.Value;
            }
            //供应商
            SysSetting s20 = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_AutoId", user.OrganNo);
            // Whether supplier codes are generated automatically, stored as "1" or "0"; a value of
            // 1 here in the posted entity is what triggers the length check in DoSaveEntity.
            if (s20 != null)
            {
                model.Purchase_Supplier_AutoId_Value = s20.Value == "1" ? 1 : 0;
            }
            // Auto-id prefix type and serial length are text settings, copied as stored; the type
            // matches the Purchase_Supplier_AutoId_Type dictionary returned by GetLoadData.
            SysSetting s21 = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_AutoId_Type", user.OrganNo);
            if (s21 != null)
            {
                model.Purchase_Supplier_AutoId_Type = s21.Value;
            }
            SysSetting s22 = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_AutoId_Length", user.OrganNo);
            if (s22 != null)
            {
                model.Purchase_Supplier_AutoId_Length = s22.Value;
            }
            SysSetting s26 = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_NameDuplicated", user.OrganNo);
            if (s26 != null)
            {
                model.Purchase_Supplier_NameDuplicated_Value = s26.Value == "1" ? 1 : 0;
            }
            SysSetting s30 = SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", user.OrganNo);
            if (s30 != null)
            {
                model.Purchase_Manage_ItemSup_Value = s30.Value == "1" ? 1 : 0;
            }
            SysSetting s31 = SysSettingBiz.Proxy.LoadByKey("Purchase_Update_ItemSupPrice", user.OrganNo);
            if (s31 != null)
            {
                model.Purchase_Update_ItemSupPrice_Value = s31.Value == "1" ? 1 : 0;
            }

            SysSetting s32 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_CheckOrder", user.OrganNo);
            if (s32 != null)
            {
                model.Purchase_ReceivingNote_CheckOrder_Value = s32.Value == "1" ? 1 : 0;
            }
            SysSetting s33 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_AllowMoreReceiving", user.OrganNo);
            if (s33 != null)
            {
                model.Purchase_ReceivingNote_AllowMoreReceiving_Value = s33.Value == "1" ? 1 : 0;
            }
            SysSetting s34 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_CheckLastPurchasePrice", user.OrganNo);
            if (s34 != null)
            {
                model.Purchase_ReceivingNote_CheckLastPurchasePrice_Value = s34.Value == "1" ? 1 : 0;
            }
            SysSetting s35 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_CheckPurchasePrice", user.OrganNo);
            if (s35 != null)
            {
                model.Purchase_ReceivingNote_CheckPurchasePrice_Value = s35.Value == "1" ? 1 : 0;
            }
            SysSetting s36 = SysSettingBiz.Proxy.LoadByKey("Purchase_Returning_CheckVoucher", user.OrganNo);
            if (s36 != null)
            {
                model.Purchase_Returning_CheckVoucher_Value = s36.Value == "1" ? 1 : 0;
            }
            SysSetting s37 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_CheckOrderQty", user.OrganNo);
            if (s37 != null)
            {
                model.Purchase_ReceivingNote_CheckOrderQty_Value = s37.Value == "1" ? 1 : 0;
            }

            // This key name ends in "_Value" and is converted with VarToInt instead of the "1"
            // comparison, so a stored "2" stays 2 rather than becoming 0; DoSaveEntity writes it
            // back under the same key name.
            SysSetting s40 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_FromVoucherSheet_Value", user.OrganNo);
            if (s40 != null)
            {
                model.Purchase_ReceivingNote_FromVoucherSheet_Value = BaseUtil.VarToInt(s40.Value);
            }
            SysSetting s41 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_NewPurchasePrice", user.OrganNo);
            if (s41 != null)
            {
                model.Purchase_ReceivingNote_NewPurchasePrice_Value = s41.Value == "1" ? 1 : 0;
            }

            SysSetting s43 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_CheckMemo", user.OrganNo);
            if (s43 != null)
            {
                model.Purchase_ReceivingNote_CheckMemo_Value = s43.Value == "1" ? 1 : 0;
            }
            SysSetting s44 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_CheckMoneyInvariant", user.OrganNo);
            if (s44 != null)
            {
                model.Purchase_ReceivingNote_CheckMoneyInvariant_Value = s44.Value == "1" ? 1 : 0;
            }
            // Payment days and order validity days are free text values, copied without conversion
            // and compared as strings when saving.
            SysSetting s45 = SysSettingBiz.Proxy.LoadByKey("Purchase_ReceivingNote_PayDays", user.OrganNo);
            if (s45 != null)
            {
                model.Purchase_ReceivingNote_PayDays = s45.Value;
            }
            SysSetting s46 = SysSettingBiz.Proxy.LoadByKey("Purchase_Order_ValidDays", user.OrganNo);
            if (s46 != null)
            {
                model.Purchase_Order_ValidDays = s46.Value;
            }
            // Any property whose key has no stored row keeps the default set by the
            // ViewPurchaseSetting constructor.
            return model;
        }


        /// <summary>
        /// Accepts a POST with the edited settings and returns an ObjResult whose Status is 1 on
        /// success or 0 with a message on rejection. Every check runs before the first write, so a
        /// rejected request changes nothing. After that, each key is saved on its own, and a
        /// failure partway through leaves the earlier keys already written.
        /// </summary>
        [System.Web.Http.AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(ViewPurchaseSetting entity)
        {
            // The same result object is used for both the rejection path and the success path; as
            // shown, OnValidate sets Status 1 and does no checking on the entity.
            ObjResult oResult = OnValidate(entity);
            string sModFunc = "采购设置";
            // Stored values, loaded before any write, serve as the old values for change detection
            // and for the log entries.
            ViewPurchaseSetting model = GetBaseSysSetting();
            // The code-length check applies only when the posted entity turns supplier auto-id on;
            // with it off, the region and length strings are saved without being parsed.
            if (entity.Purchase_Supplier_AutoId_Value == 1)
            {
                // All three strings must be integer text, because Int32.Parse throws on null or
                // non-numeric input before any setting is saved.
                int join_N = Int32.Parse(entity.Purchase_SupplierRegion_Levels);
                int join_N2 = Int32.Parse(entity.Purchase_SupplierRegion_LevelLength);
                int join_Length = Int32.Parse(entity.Purchase_Supplier_AutoId_Length);
                // Room left in a 20-character code after the serial digits and all region digits.
                // Example: 3 levels of 2 digits with a 6-digit serial gives 20 - 6 - 3*2 = 8,
                // which passes; 4 levels of 4 digits with a 6-digit serial gives 20 - 6 - 16 = -2,
                // which is rejected.
                int substr_Length = 20 - join_Length - join_N * join_N2;
                if (substr_Length < 0)
                {
                    // Status 0 with the message is returned at once, before SaveSet is called for
                    // any key.
                    oResult.Status = 0;
                    oResult.Msg = "商品编码顺序号不能大于" + substr_Length.ToString() + "。";
                    return oResult;
                }
            }
            

            // A single SysSetting instance is reused for every key; each block overwrites Id, Name
            // and Value before comparing, so all three must be set again in any block added later.
            var item = new SysSetting();
            item.Id = "Purchase_Order_ValidDays";
            item.Name = "采购订单有效期缺省天数";
            item.Value = entity.Purchase_Order_ValidDays;
            // A key is written, and a log entry is added with the previous value, only when the
            // posted text differs from the stored text; unchanged keys cause no database write and
            // no log entry.
            if (model.Purchase_Order_ValidDays != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Order_ValidDays, sModFunc);
            }

            item.Id = "Purchase_SupplierRegion_Levels";
            item.Name = "供应商区域级数";
            item.Value = entity.Purchase_SupplierRegion_Levels;
            if (model.Purchase_SupplierRegion_Levels != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_SupplierRegion_Levels, sModFunc);
            }

            item.Id = "Purchase_SupplierRegion_LevelLength";
            item.Name = "供应商区域每级编码位数";
            item.Value = entity.Purchase_SupplierRegion_LevelLength;
            if (model.Purchase_SupplierRegion_LevelLength != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_SupplierRegion_LevelLength, sModFunc);
            }
            //供应商
            item.Id = "Purchase_Supplier_AutoId";
            item.Name = "供应商编码自动生成";
            // Integer flags are compared as text on both sides. Example: stored "1" loads as 1,
            // which becomes "1"; a posted 0 becomes "0", so the two differ and "0" is saved, with
            // "1" logged as the old value.
            item.Value = entity.Purchase_Supplier_AutoId_Value.ToString();
            if (model.Purchase_Supplier_AutoId_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Supplier_AutoId_Value.ToString(), sModFunc);
            }
            
            item.Id = "Purchase_Supplier_AutoId_Type";
            item.Name = "供应商编码自动生成规则-前缀类别";
            item.Value = entity.Purchase_Supplier_AutoId_Type;
            if (model.Purchase_Supplier_AutoId_Type != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Supplier_AutoId_Type, sModFunc);
            }

            item.Id = "Purchase_Supplier_AutoId_Length";
            item.Name = "供应商编码自动生成规则-流水号位数";
            item.Value = entity.Purchase_Supplier_AutoId_Length;
            if (model.Purchase_Supplier_AutoId_Length != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Supplier_AutoId_Length, sModFunc);
            }

            // The remaining flag keys repeat the same compare, save and log steps, each taking its
            // old value from the baseline model and its new value from the posted entity.
            item.Id = "Purchase_Supplier_NameDuplicated";
            item.Name = "供应商名称不允许重复";
            item.Value = entity.Purchase_Supplier_NameDuplicated_Value.ToString();
            if (model.Purchase_Supplier_NameDuplicated_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Supplier_NameDuplicated_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_Manage_ItemSup";
            item.Name = "严格控制业务单据中，供应商与商品的业务关系";
            item.Value = entity.Purchase_Manage_ItemSup_Value.ToString();
            if (model.Purchase_Manage_ItemSup_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Manage_ItemSup_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_Update_ItemSupPrice";
            item.Name = "验收入库审核后更新商品档案进价（0除外）";
            item.Value = entity.Purchase_Update_ItemSupPrice_Value.ToString();
            if (model.Purchase_Update_ItemSupPrice_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Update_ItemSupPrice_Value.ToString(), sModFunc);
            }

            item.Id = "Purchase_ReceivingNote_CheckOrder";
            item.Name = "验收入库单必选原单";
            item.Value = entity.Purchase_ReceivingNote_CheckOrder_Value.ToString();
            if (model.Purchase_ReceivingNote_CheckOrder_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_CheckOrder_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_AllowMoreReceiving";
            item.Name = "采购订单允许多次收货";
            item.Value = entity.Purchase_ReceivingNote_AllowMoreReceiving_Value.ToString();
            if (model.Purchase_ReceivingNote_AllowMoreReceiving_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_AllowMoreReceiving_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_Returning_CheckVoucher";
            item.Name = "采购退货单必选原单";
            item.Value = entity.Purchase_Returning_CheckVoucher_Value.ToString();
            if (model.Purchase_Returning_CheckVoucher_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Returning_CheckVoucher_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_CheckLastPurchasePrice";
            item.Name = "采购收货价高于上次采购价时提示";
            item.Value = entity.Purchase_ReceivingNote_CheckLastPurchasePrice_Value.ToString();
            if (model.Purchase_ReceivingNote_CheckLastPurchasePrice_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_CheckLastPurchasePrice_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_CheckPurchasePrice";
            item.Name = "采购收货价高于档案进货价时提示";
            item.Value = entity.Purchase_ReceivingNote_CheckPurchasePrice_Value.ToString();
            if (model.Purchase_ReceivingNote_CheckPurchasePrice_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_CheckPurchasePrice_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_CheckOrderQty";
            item.Name = "验收入库单实收数量不允许大于订单数量（计重/计件商品除外）";
            item.Value = entity.Purchase_ReceivingNote_CheckOrderQty_Value.ToString();
            if (model.Purchase_ReceivingNote_CheckOrderQty_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_CheckOrderQty_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_CheckMemo";
            item.Name = "验收入库单必须填写备注信息";
            item.Value = entity.Purchase_ReceivingNote_CheckMemo_Value.ToString();
            if (model.Purchase_ReceivingNote_CheckMemo_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_CheckMemo_Value.ToString(), sModFunc);
            }
            // The Id here must match the key read in GetBaseSysSetting, including the trailing
            // "_Value", or every save would see a change and write again.
            item.Id = "Purchase_ReceivingNote_FromVoucherSheet_Value";
            item.Name = "验收入库单引用原单取原单价格";
            item.Value = entity.Purchase_ReceivingNote_FromVoucherSheet_Value.ToString();
            if (model.Purchase_ReceivingNote_FromVoucherSheet_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_FromVoucherSheet_Value.ToString(), sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_NewPurchasePrice";
            item.Name = "验收入库单取价规则";
            item.Value = entity.Purchase_ReceivingNote_NewPurchasePrice_Value.ToString();
            if (model.Purchase_ReceivingNote_NewPurchasePrice_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_NewPurchasePrice_Value.ToString(), sModFunc);
            }
            // Payment days is written as posted text; no numeric check is applied to it before
            // saving.
            item.Id = "Purchase_ReceivingNote_PayDays";
            item.Name = "当供应商未设置付款日(周)期时,业务发生后付款日期默认天数";
            item.Value = entity.Purchase_ReceivingNote_PayDays;
            if (model.Purchase_ReceivingNote_PayDays != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_PayDays, sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_CheckMoneyInvariant";
            item.Name = "验收入库单引用采购订单，修改数量后金额不变";
            item.Value = entity.Purchase_ReceivingNote_CheckMoneyInvariant_Value.ToString();
            if (model.Purchase_ReceivingNote_CheckMoneyInvariant_Value.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_CheckMoneyInvariant_Value.ToString(), sModFunc);
            }

            // These flags use property names without the "_Value" suffix, but they are compared
            // and saved the same way as the flags above.
            item.Id = "Purchase_AllowUpdateUnitFactor";
            item.Name = "允许修改采配规格";
            item.Value = entity.Purchase_AllowUpdateUnitFactor.ToString();
            if (model.Purchase_AllowUpdateUnitFactor.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_AllowUpdateUnitFactor.ToString(), sModFunc);
            }

            item.Id = "Purchase_AutoPurchase_LowPricePriority";
            item.Name = "优先选择进货价低的供应商（智能采购、配送汇总）";
            item.Value = entity.Purchase_AutoPurchase_LowPricePriority.ToString();
            if (model.Purchase_AutoPurchase_LowPricePriority.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_AutoPurchase_LowPricePriority.ToString(), sModFunc);
            }

            item.Id = "Purchase_AutoPurchase_Self";
            item.Name = "控制门店自采商品范围(需定义物流模式)";
            item.Value = entity.Purchase_AutoPurchase_Self.ToString();
            if (model.Purchase_AutoPurchase_Self.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_AutoPurchase_Self.ToString(), sModFunc);
            }

            item.Id = "Purchase_MoreBarcode_Display";
            item.Name = "验收入库单显示录入码";
            item.Value = entity.Purchase_MoreBarcode_Display.ToString();
            if (model.Purchase_MoreBarcode_Display.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_MoreBarcode_Display.ToString(), sModFunc);
            }

            item.Id = "Purchase_ReceivingNote_CalcPriceByAmt";
            item.Name = "验收入库单金额反推单价";
            item.Value = entity.Purchase_ReceivingNote_CalcPriceByAmt.ToString();
            if (model.Purchase_ReceivingNote_CalcPriceByAmt.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_CalcPriceByAmt.ToString(), sModFunc);
            }

            item.Id = "Purchase_ReceivingNote_AdjuctRetailPrice";
            item.Name = "验收入库单允许修改零售价";
            item.Value = entity.Purchase_ReceivingNote_AdjuctRetailPrice.ToString();
            if (model.Purchase_ReceivingNote_AdjuctRetailPrice.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_AdjuctRetailPrice.ToString(), sModFunc);
            }
            item.Id = "Purchase_Update_Item_Supplier";
            item.Name = "验收入库审核后，商品主供应商替换成单据中的供应商";
            item.Value = entity.Purchase_Update_Item_Supplier.ToString();
            if (model.Purchase_Update_Item_Supplier.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_Update_Item_Supplier.ToString(), sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_UpdateUnitFactor";
            item.Name = "验收入库单审核后更新档案采配规格";
            item.Value = entity.Purchase_ReceivingNote_UpdateUnitFactor.ToString();
            if (model.Purchase_ReceivingNote_UpdateUnitFactor.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_UpdateUnitFactor.ToString(), sModFunc);
            }
            item.Id = "Purchase_UpdateSelfPrice_ByLastReceiveNote";
            item.Name = "自采商品以最后一次入库价更新自采进价";
            item.Value = entity.Purchase_UpdateSelfPrice_ByLastReceiveNote.ToString();
            if (model.Purchase_UpdateSelfPrice_ByLastReceiveNote.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_UpdateSelfPrice_ByLastReceiveNote.ToString(), sModFunc);
            }
            item.Id = "Purchase_ReceivingNote_UpdateSupPrice";
            item.Name = "验收入库单审核后更新一品多商价格（0除外）";
            item.Value = entity.Purchase_ReceivingNote_UpdateSupPrice.ToString();
            if (model.Purchase_ReceivingNote_UpdateSupPrice.ToString() != item.Value)
            {
                SysSettingBiz.Proxy.SaveSet(item);
                Share.InsertLog(item, model.Purchase_ReceivingNote_UpdateSupPrice.ToString(), sModFunc);
            }

            // Custom properties are saved after all settings keys, and only when the auto-id check
            // above did not reject the request.
            SaveProperty(entity.CustomData);
            // The posted entity is echoed back; SaveProperty sets Id and OrderNum on new
            // properties, so those assigned values appear in the returned data.
            oResult.Data = entity;
            oResult.Status = 1;
            return oResult;
        }

        /// <summary>
        /// Builds the result that DoSaveEntity starts from; as shown, it returns Status 1 without
        /// looking at the entity.
        /// </summary>
        protected ObjResult OnValidate(ViewPurchaseSetting entity)
        {
            ObjResult oResult = new ObjResult();
            oResult.Status = 1;
            return oResult;
        }

        /// <summary>
        /// Saves the posted custom properties: items with an id are updated along with their
        /// matching report column mapping, and items without one receive the next number, are
        /// inserted and get a new mapping. A null list is ignored.
        /// </summary>
        private void SaveProperty(List<CustomProperty> data)//保存自定义属性
        {
            if (data != null)
            {
                List<CustomProperty> customPropertyList = data;

                // Mappings for the PurchaseProInfo table are loaded once, ordered by Id, and then
                // searched for every existing property.
                List<BaseColMapping> listMapping = ReportBaseColMappingBiz.Proxy.ListByParams(new EntityParams
                {
                    OrderBy = "Id",
                    SqlFilter = "a.TableCode='PurchaseProInfo'"
                });

                // i holds the highest column number seen so far in the list; a new item takes i +
                // 1, so its number depends on the existing ids that appear earlier in the list.
                string prefix = "PurchaseProInfo";
                int i = 0;
                foreach (CustomProperty item in customPropertyList)
                {
                    // Both an empty id and the literal text "null" mark an item as new.
                    if (!string.IsNullOrEmpty(item.Id) && item.Id != "null")
                    {
                        // The numeric suffix is taken by removing the prefix. Example:
                        // "PurchaseProInfo7" becomes "7" and then 7, which becomes the item's
                        // OrderNum and raises i to at least 7.
                        int columnCount = ZalvoRa.Core.BaseUtil.VarToInt(item.Id.Replace(prefix, ""));
                        if (columnCount > i)
                        {
                            i = columnCount;
                        }
                        item.OrderNum = columnCount;
                        // IsNullAble is forced to 0 for existing and new properties alike,
                        // whatever the posted value was.
                        item.IsNullAble = 0;
                        CustomPropertyBiz.Proxy.UpdateInfo(item);
                        // Every mapping whose ColCode equals the property id gets the property's
                        // current name and type, so a renamed or retyped property also changes its
                        // report column.
                        foreach (var o in listMapping)
                        {
                            if (item.Id == o.ColCode)
                            {
                                o.ColName = item.Name;
                                // The data type text maps to a column type: "日期" gives datetime,
                                // "数字" gives decimal, and any other text, including null, gives
                                // string; the same mapping is used for new items below.
                                if (item.DataType == "日期")
                                {
                                    o.DbType = "datetime";
                                }
                                else if (item.DataType == "数字")
                                {
                                    o.DbType = "decimal";
                                }
                                else
                                {
                                    o.DbType = "string";
                                }
                                ReportBaseColMappingBiz.Proxy.Update(o);
                            }
                        }
                    }
                    else
                    {
                        // Example: if the list holds PurchaseProInfo3 and then a new item, i is 3
                        // when the new item is reached, so it is numbered 4.
                        i++;
                        item.TableName = prefix;
                        item.OrderNum = i;
                        // The new id is the prefix plus the number, e.g. "PurchaseProInfo4";
                        // because the item is changed in place, the returned entity carries this
                        // id.
                        item.Id = prefix + i;
                        item.IsNullAble = 0;
                        // Order of steps: the property row is inserted first, then its report
                        // mapping, and AddColumn is called last.
                        CustomPropertyBiz.Proxy.Insert(item);

                        //报表列映射

                        string DbType = "";
                        if (item.DataType == "日期")
                        {
                            DbType = "datetime";
                        }
                        else if (item.DataType == "数字")
                        {
                            DbType = "decimal";
                        }
                        else
                        {
                            DbType = "string";
                        }
                        // MapKey joins the table name to the full id, so property PurchaseProInfo4
                        // gets the key "PurchaseProInfoPurchaseProInfo4", while ColCode keeps the
                        // plain id that the update branch matches on.
                        BaseColMapping colMap = new BaseColMapping { ColCode = item.Id, ColName = item.Name, MapKey = "PurchaseProInfo" + item.Id, TableCode = "PurchaseProInfo", DbType = DbType };
                        ReportBaseColMappingBiz.Proxy.Insert(colMap);
                        // AddColumn receives the item only after Id, TableName, OrderNum and
                        // IsNullAble have been set above.
                        CustomPropertyBiz.Proxy.AddColumn(item);
                    }
                }
            }
        }
    }
}
