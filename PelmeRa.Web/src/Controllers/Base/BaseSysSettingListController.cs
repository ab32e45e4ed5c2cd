/*
 * Loads and saves one OrganNo's basic record settings for function 0104. These cover region and
 * item-class coding, item code generation, barcode, tax, scale-code and pickup options, plus
 * user-defined columns for item and store records. GetLoadData sends the page lookup tables, the
 * current values from GetBaseSysSetting and three counts. DoSaveEntity runs OnValidate first,
 * takes a snapshot of the stored values with GetBaseSysSetting, and writes and logs only the
 * settings whose value changed, reusing one SysSetting object throughout. It then matches the
 * submitted custom property lists against the stored ones: properties that were dropped go through
 * deleteCustomProperty, and the rest are inserted or updated together with their report column
 * mappings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.ViewModel.Base;
using System.Web.Http.ModelBinding;
using PelmeRa.Web.Models;
using PelmeRa.Bll.NewReport;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 基本档案控制器
    /// </summary>
    public class BaseSysSettingListController : BasePageController
    {
        /// <summary>
        /// 功能编码 用于权限控制
        /// Base_Setting 基本档案
        /// </summary>
        protected override string GetFuncId() { return "0104"; }

        /// <summary>
        /// 加载编辑
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public object GetLoadData()
        {
            // Lookup tables for the page's choices are read by dictionary name. The second
            // argument is a row filter, and "1=1" keeps every row of that dictionary.
            DataTable BranchRegion_LevelsTable = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("RegionLevels", "1=1");
            DataTable BranchRegion_LengthTable = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("RegionLength", "1=1");
            DataTable ItemCls_LevelsTable = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("ItemClsLevels", "1=1");
            DataTable Item_AutIdTypeTable = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("ItemAutIdType", "1=1");
            // Only OptionId 0 to 3 are offered. These match the four PickUpType values "0" to "3"
            // that GetBaseSysSetting derives and OnValidate checks against the Now, SelfTake, Send
            // and OurSelfSend flags.
            DataTable Item_PickUpTypeTable = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("PickUpType", "OptionId IN ('0','1','2','3')");
            DataTable Fresh_DecimalFlagTable = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("FreshMoneyDecimalFlag", "1=1");
            DataTable Fresh_13ScaleCodeFlagTable = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("Fresh13ScaleCodeFlag", "1=1");
            DataTable Fresh_18ScaleCodeFlagTable = EntityBiz<DictTableBiz, PelmeRa.Model.DictTable>.Proxy.GetDict("Fresh18ScaleCodeFlag", "1=1");
            // The current setting values go out in the same bundle, so the page can fill both the
            // form and its dropdowns from one call.
            ViewBaseSetting model = GetBaseSysSetting();

            // These three counts go to the page as they are. OnValidate calls IsnotItem again, and
            // a result above zero there means item class levels may only grow.
            int isnotBranchRegion = EntityBiz<SysSettingBiz, SysSetting>.Proxy.IsnotBranchRegion();
            int isnotItemCls = EntityBiz<SysSettingBiz, SysSetting>.Proxy.IsnotItemCls();
            int isnotItem = EntityBiz<SysSettingBiz, SysSetting>.Proxy.IsnotItem();
            // An anonymous object is returned, so the keys the page receives are these local
            // variable names, such as Item_PickUpTypeTable and model. Renaming a local changes the
            // response shape.
            var setting = new
            {
                BranchRegion_LevelsTable,
                BranchRegion_LengthTable,
                ItemCls_LevelsTable,
                Item_AutIdTypeTable,
                Item_PickUpTypeTable,
                Fresh_DecimalFlagTable,
                Fresh_13ScaleCodeFlagTable,
                Fresh_18ScaleCodeFlagTable,
                model,
                isnotBranchRegion,
                isnotItemCls,
                isnotItem
            };

            return setting;
        }

        /// <summary>
        /// 获取基础参数表的所有信息
        /// </summary>
        /// <returns></returns>
        public ViewBaseSetting GetBaseSysSetting()
        {
            // Builds the view model from one LoadByKey call per setting, each scoped to the
            // session user's OrganNo. Text settings are copied exactly as stored. DoSaveEntity
            // calls this before it writes anything, to capture the old values it compares against.
            ViewBaseSetting model = new ViewBaseSetting();
            model.Base_BranchRegion_Levels = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_BranchRegion_Levels", user.OrganNo).Value;
            model.Base_BranchRegion_LevelLength = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_BranchRegion_LevelLength", user.OrganNo).Value;
            // Flag settings become 1 only when the stored text is exactly "1". Any other text,
            // such as "0", "" or "true", gives 0.
            model.Base_Item_AutoId = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_Item_AutId_Type = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutId_Type", user.OrganNo).Value;
            model.Base_Item_AutoId_Length = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoId_Length", user.OrganNo).Value;
            model.Base_Item_Id_Prefix = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_Id_Prefix", user.OrganNo).Value;
            model.Base_Item_NameDuplicated = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_NameDuplicated", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_Item_Barcode = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_Barcode", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_ItemCls_Levels = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_ItemCls_Levels", user.OrganNo).Value;
            model.Base_ItemCls_LevelLength = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_ItemCls_LevelLength", user.OrganNo).Value;
            model.Base_Item_BottomClsId = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_BottomClsId", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_Item_PriceAdjust = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_PriceAdjust", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_Item_PriceAdjustToBulletin = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_PriceAdjustToBulletin", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_Item_PromotionToBulletin = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_PromotionToBulletin", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_Item_AutoBarcode = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutoBarcode", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_Item_BarcodeVerify = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_BarcodeVerify", user.OrganNo).Value) == "1" ? 1 : 0;
            model.ItemInfoConsent_Brand = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("ItemInfoConsent_Brand", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Base_Item_AutId_Len = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_AutId_Len", user.OrganNo).Value;
            model.EnableCloudBarcode = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("EnableCloudBarcode", user.OrganNo).Value) == "1" ? 1 : 0;
            // Tax rates are kept as text, with no conversion, so the page gets back exactly what
            // was saved.
            model.Base_Item_Purchase_TaxRate = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_Purchase_TaxRate", user.OrganNo).Value;
            model.Base_Item_Sales_TaxRate = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_Sales_TaxRate", user.OrganNo).Value;
            model.Fresh_BarCode_Mark = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_BarCode_Mark", user.OrganNo).Value;
            model.Fresh_Money_Decimal = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_Money_Decimal", user.OrganNo).Value;
            model.Fresh_SendScales_SpecialPrice = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_SendScales_SpecialPrice", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Fresh_13ScalesCode_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_13ScalesCode_Flag", user.OrganNo).Value;
            model.Fresh_18ScalesCode_Flag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_18ScalesCode_Flag", user.OrganNo).Value;
            model.ScaleCode_18_CodePrice_Flag = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("ScaleCode_18_CodePrice_Flag", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Fresh_WeightOutCZ_Flag = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_WeightOutCZ_Flag", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Fresh_QuantityChange_Flag = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_QuantityChange_Flag", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Fresh_QuantityAccurate_Flag = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_QuantityAccurate_Flag", user.OrganNo).Value) == "1" ? 1 : 0;
            model.Fresh_NeedWeighing_Flag = (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Fresh_NeedWeighing_Flag", user.OrganNo).Value) == "1" ? 1 : 0;
            // The custom property lists use the same filters as the matching in DoSaveEntity. Item
            // properties need TableName ItemProInfo and an Id starting with ItemProInfo. Store
            // properties only need TableName BranchProInfo.
            model.ItemCustomProperty = EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.GetCustomProperty(" and a.TableName = 'ItemProInfo' and a.Id like 'ItemProInfo%'");
            model.BranchCustomProperty = EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.GetCustomProperty(" and a.TableName = 'BranchProInfo'");
            // PickUpType holds the default pickup method, one of "0" to "3". It starts at "0", and
            // each of the four settings below replaces it when its stored value is "2". They are
            // checked in the order Now, SelfTake, Send, OurSelfSend, so the last "2" wins:
            // SelfTake "2" with Send "2" gives "2".
            model.PickUpType = "0";
            // Each pickup setting is three-state text: a missing row or "0" means off, "1" means
            // available, and "2" means available and the default. Any other value leaves the
            // boolean unassigned here. Unlike the settings above, these lookups tolerate a missing
            // row.
            SysSetting RetailNow = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PickUpType_Now", user.OrganNo);
            if (RetailNow == null || RetailNow.Value == "0")
            {
                model.Retail_PickUpType_Now = false;
            }
            else if (RetailNow.Value == "1" || RetailNow.Value == "2")
            {
                model.Retail_PickUpType_Now = true;
                if (RetailNow.Value == "2")
                {
                    model.PickUpType = "0";
                }
            }

            // Same three states for self pickup; a stored "2" makes "1" the default.
            SysSetting RetailSelfTake = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PickUpType_SelfTake", user.OrganNo);
            if (RetailSelfTake == null || RetailSelfTake.Value == "0")
            {
                model.Retail_PickUpType_SelfTake = false;
            }
            else if (RetailSelfTake.Value == "1" || RetailSelfTake.Value == "2")
            {
                model.Retail_PickUpType_SelfTake = true;
                if (RetailSelfTake.Value == "2")
                {
                    model.PickUpType = "1";
                }
            }

            // Same three states for warehouse delivery; a stored "2" makes "2" the default.
            SysSetting RetailSend = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PickUpType_Send", user.OrganNo);
            if (RetailSend == null || RetailSend.Value == "0")
            {
                model.Retail_PickUpType_Send = false;
            }
            else if (RetailSend.Value == "1" || RetailSend.Value == "2")
            {
                model.Retail_PickUpType_Send = true;
                if (RetailSend.Value == "2")
                {
                    model.PickUpType = "2";
                }
            }

            // Same three states for store delivery; a stored "2" makes "3" the default.
            SysSetting RetailOurSendSend = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PickUpType_OurSelfSend", user.OrganNo);
            if (RetailOurSendSend == null || RetailOurSendSend.Value == "0")
            {
                model.Retail_PickUpType_OurSelfSend = false;
            }
            else if (RetailOurSendSend.Value == "1" || RetailOurSendSend.Value == "2")
            {
                model.Retail_PickUpType_OurSelfSend = true;
                if (RetailOurSendSend.Value == "2")
                {
                    model.PickUpType = "3";
                }
            }

            // The model carries four pickup booleans and one default. That is the shape OnValidate
            // and DoSaveEntity expect back from the page.
            return model;
        }


        /// <summary>
        /// 保存操作
        /// </summary>
        /// <param name="entity">基础设置视图模型</param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(ViewBaseSetting entity)
        {
            // Validation runs first and writes nothing. The save goes on only when the result has
            // Status 1 or 2; any other status is returned as it is. The same result object, which
            // may carry a message set by OnValidate, is also what the caller receives at the end.
            ObjResult validResult = OnValidate(entity);
            if (validResult.Status != 1 && validResult.Status != 2)
            {
                return validResult;
            }

            // FuncMeun is the menu label that Share.InsertLog stores with each change entry.
            string FuncMeun = "档案设置";    //操作日志的标记
            // The old values are read before any write. Every comparison below therefore sees the
            // values as they stood when the request arrived, and settings that did not change are
            // neither saved nor logged.
            ViewBaseSetting OldModel = GetBaseSysSetting();  //从数据深拷贝过来的原始数据

            // One SysSetting instance is reused for every setting. FuncId stays "0104", and each
            // block overwrites Id, Name and Value before SaveSet. Description is assigned only in
            // some blocks, so it carries over to the blocks that follow; moving a block changes
            // which Description it is saved with.
            SysSetting saveSetting = new SysSetting();
            saveSetting.FuncId = "0104";
            saveSetting.Id = "Base_BranchRegion_Levels";
            saveSetting.Name = "机构区域级数";
            saveSetting.Value = entity.Base_BranchRegion_Levels;
            // Text settings are compared as plain strings, so "3" against "03" counts as a change.
            // InsertLog gets the shared object holding the new value, plus the old value as text.
            if (OldModel.Base_BranchRegion_Levels != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_BranchRegion_Levels, FuncMeun);
            }

            saveSetting.Id = "Base_BranchRegion_LevelLength";
            saveSetting.Name = "机构区域每级编码位数";
            saveSetting.Value = entity.Base_BranchRegion_LevelLength;
            if (OldModel.Base_BranchRegion_LevelLength != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_BranchRegion_LevelLength, FuncMeun);
            }

            saveSetting.Id = "Base_Item_AutId_Len";
            saveSetting.Name = "商品编码自动生成规则-前缀长度";
            saveSetting.Value = entity.Base_Item_AutId_Len;
            if (OldModel.Base_Item_AutId_Len != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_AutId_Len, FuncMeun);
            }

            saveSetting.Id = "Base_Item_AutId_Type";
            saveSetting.Name = "商品编码自动生成规则-前缀类别";
            saveSetting.Value = entity.Base_Item_AutId_Type;
            if (OldModel.Base_Item_AutId_Type != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_AutId_Type, FuncMeun);
            }

            saveSetting.Id = "Base_Item_AutoId";
            saveSetting.Name = "自动产生商品编码";
            // Flags are turned back into "1" or "0" text. The new and the old integer go through
            // the same mapping, so 1 against 1 skips the write, and any integer other than 1 is
            // stored as "0".
            saveSetting.Value = (entity.Base_Item_AutoId == 1) ? "1" : "0";
            if ((OldModel.Base_Item_AutoId == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_AutoId == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Base_Item_AutoId_Length";
            saveSetting.Name = "商品编码自动生成规则-流水号位数";
            saveSetting.Value = entity.Base_Item_AutoId_Length;
            if (OldModel.Base_Item_AutoId_Length != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_AutoId_Length, FuncMeun);
            }

            saveSetting.Id = "Base_Item_Barcode";
            saveSetting.Name = "商品国际条码允许重复";
            // This Description stays on saveSetting through the blocks that follow, until the
            // Base_Item_BarcodeVerify block assigns its own.
            saveSetting.Description = "0:允许，1：不允许";
            saveSetting.Value = (entity.Base_Item_Barcode == 1) ? "1" : "0";
            if ((OldModel.Base_Item_Barcode == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_Barcode == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Base_Item_Id_Prefix";
            saveSetting.Name = "商品编码自动生成规则-前缀";
            saveSetting.Value = entity.Base_Item_Id_Prefix;
            if (OldModel.Base_Item_Id_Prefix != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_Id_Prefix, FuncMeun);
            }

            saveSetting.Id = "Base_Item_NameDuplicated";
            saveSetting.Name = "商品名称允许重复";
            saveSetting.Description = "0:允许，1：不允许";
            saveSetting.Value = (entity.Base_Item_NameDuplicated == 1) ? "1" : "0";
            if ((OldModel.Base_Item_NameDuplicated == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_NameDuplicated == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Base_ItemCls_Levels";
            saveSetting.Name = "商品类别级数";
            saveSetting.Value = entity.Base_ItemCls_Levels;
            if (OldModel.Base_ItemCls_Levels != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_ItemCls_Levels, FuncMeun);
            }

            saveSetting.Id = "Base_ItemCls_LevelLength";
            saveSetting.Name = "商品类别每级编码位数";
            saveSetting.Value = entity.Base_ItemCls_LevelLength;
            if (OldModel.Base_ItemCls_LevelLength != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_ItemCls_LevelLength, FuncMeun);
            }

            saveSetting.Id = "Base_Item_BottomClsId";
            saveSetting.Name = "商品档案类别必须选择末级类别";
            saveSetting.Value = (entity.Base_Item_BottomClsId == 1) ? "1" : "0";
            if ((OldModel.Base_Item_BottomClsId == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_BottomClsId == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Base_Item_PriceAdjust";
            saveSetting.Name = "只允许通过调价单调价";
            saveSetting.Value = (entity.Base_Item_PriceAdjust == 1) ? "1" : "0";
            if ((OldModel.Base_Item_PriceAdjust == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_PriceAdjust == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Base_Item_PriceAdjustToBulletin";
            saveSetting.Name = "调价单自动生成公告信息";
            saveSetting.Value = (entity.Base_Item_PriceAdjustToBulletin == 1) ? "1" : "0";
            if ((OldModel.Base_Item_PriceAdjustToBulletin == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_PriceAdjustToBulletin == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Base_Item_PromotionToBulletin";
            saveSetting.Name = "促销单自动生成公告信息：";
            saveSetting.Value = (entity.Base_Item_PromotionToBulletin == 1) ? "1" : "0";
            if ((OldModel.Base_Item_PromotionToBulletin == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_PromotionToBulletin == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Base_Item_AutoBarcode";
            saveSetting.Name = "国际条码等于商品编码";
            saveSetting.Value = (entity.Base_Item_AutoBarcode == 1) ? "1" : "0";
            if ((OldModel.Base_Item_AutoBarcode == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_AutoBarcode == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Base_Item_BarcodeVerify";
            saveSetting.Name = "非生鲜商品验证国际条码有效性";
            saveSetting.Value = (entity.Base_Item_BarcodeVerify == 1) ? "1" : "0";
            // From here on, this Description remains on every later setting saved through the
            // shared object, including the pickup, tax and scale settings.
            saveSetting.Description = "0:不验证,1:验证";
            if ((OldModel.Base_Item_BarcodeVerify == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_BarcodeVerify == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "ItemInfoConsent_Brand";
            saveSetting.Name = "商品档案新增时默认缺省品牌";
            saveSetting.Value = (entity.ItemInfoConsent_Brand == 1) ? "1" : "0";
            if ((OldModel.ItemInfoConsent_Brand == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.ItemInfoConsent_Brand == 1 ? "1" : "0", FuncMeun);
            }


            // A pickup setting is saved as "2" when it is the chosen PickUpType, "1" when it is
            // only checked, and "0" otherwise. For example, Now checked with PickUpType "1" saves
            // Now as "1". Now unchecked with PickUpType "0" would save "2", but OnValidate rejects
            // that pair before this point.
            saveSetting.Id = "Retail_PickUpType_Now ";
            saveSetting.Name = "商品可用提货方式-现场取货 ";
            if (entity.Retail_PickUpType_Now || entity.PickUpType == "0")
            {
                if (entity.PickUpType == "0")
                {
                    saveSetting.Value = "2";
                }
                else
                {
                    saveSetting.Value = "1";
                }
            }
            else
            {
                saveSetting.Value = "0";
            }


            // The stored value is read again here instead of using OldModel, because OldModel
            // holds only a boolean plus one shared default and cannot tell "1" from "2". The log
            // entry still records the old value as the boolean's "1" or "0".
            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PickUpType_Now", user.OrganNo).Value != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Retail_PickUpType_Now ? "1" : "0", FuncMeun);
            }

            // Self pickup follows the same rule and is the default when PickUpType is "1".
            saveSetting.Id = "Retail_PickUpType_SelfTake ";
            saveSetting.Name = "商品可用提货方式-货到自提 ";
            if (entity.Retail_PickUpType_SelfTake || entity.PickUpType == "1")
            {
                if (entity.PickUpType == "1")
                {
                    saveSetting.Value = "2";
                }
                else
                {
                    saveSetting.Value = "1";
                }
            }
            else
            {
                saveSetting.Value = "0";
            }


            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PickUpType_SelfTake", user.OrganNo).Value != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Retail_PickUpType_SelfTake ? "1" : "0", FuncMeun);
            }

            // Warehouse delivery follows the same rule and is the default when PickUpType is "2".
            saveSetting.Id = "Retail_PickUpType_Send ";
            saveSetting.Name = "商品可用提货方式-仓库配送 ";
            if (entity.Retail_PickUpType_Send || entity.PickUpType == "2")
            {
                if (entity.PickUpType == "2")
                {
                    saveSetting.Value = "2";
                }
                else
                {
                    saveSetting.Value = "1";
                }
            }
            else
            {
                saveSetting.Value = "0";
            }


            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PickUpType_Send", user.OrganNo).Value != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Retail_PickUpType_Send ? "1" : "0", FuncMeun);
            }

            // Store delivery follows the same rule and is the default when PickUpType is "3".
            saveSetting.Id = "Retail_PickUpType_OurSelfSend ";
            saveSetting.Name = "商品可用提货方式-门店配送 ";
            if (entity.Retail_PickUpType_OurSelfSend || entity.PickUpType == "3")
            {
                if (entity.PickUpType == "3")
                {
                    saveSetting.Value = "2";
                }
                else
                {
                    saveSetting.Value = "1";
                }
            }
            else
            {
                saveSetting.Value = "0";
            }


            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_PickUpType_OurSelfSend", user.OrganNo).Value != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Retail_PickUpType_OurSelfSend ? "1" : "0", FuncMeun);
            }

            // A flag like those above: stored as "1" only when the submitted integer is 1.
            saveSetting.Id = "EnableCloudBarcode";
            saveSetting.Name = "商品档案启用云条码检索";
            saveSetting.Value = (entity.EnableCloudBarcode == 1) ? "1" : "0";
            if ((OldModel.EnableCloudBarcode == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.EnableCloudBarcode == 1 ? "1" : "0", FuncMeun);
            }



            // Both tax rates are stored as submitted text; OnValidate applies no check to them.
            saveSetting.Id = "Base_Item_Purchase_TaxRate";
            saveSetting.Name = "进项税率";
            saveSetting.Value = entity.Base_Item_Purchase_TaxRate;
            if (OldModel.Base_Item_Purchase_TaxRate != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_Purchase_TaxRate, FuncMeun);
            }
            saveSetting.Id = "Base_Item_Sales_TaxRate";
            saveSetting.Name = "销项税率";
            saveSetting.Value = entity.Base_Item_Sales_TaxRate;
            if (OldModel.Base_Item_Sales_TaxRate != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Base_Item_Sales_TaxRate, FuncMeun);
            }

            // The scale mark only reaches this point as two characters that int.TryParse accepts,
            // which OnValidate enforces.
            saveSetting.Id = "Fresh_BarCode_Mark";
            saveSetting.Name = "电子秤标识码";
            saveSetting.Value = entity.Fresh_BarCode_Mark;
            if (OldModel.Fresh_BarCode_Mark != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_BarCode_Mark, FuncMeun);
            }

            // The 13-digit and 18-digit code formats and the money decimal count are stored as the
            // submitted text. GetLoadData sends lookup tables for these three choices.
            saveSetting.Id = "Fresh_13ScalesCode_Flag";
            saveSetting.Name = "13位称码格式";
            saveSetting.Value = entity.Fresh_13ScalesCode_Flag;
            if (OldModel.Fresh_13ScalesCode_Flag != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_13ScalesCode_Flag, FuncMeun);
            }

            saveSetting.Id = "Fresh_18ScalesCode_Flag";
            saveSetting.Name = "18位称码格式";
            saveSetting.Value = entity.Fresh_18ScalesCode_Flag;
            if (OldModel.Fresh_18ScalesCode_Flag != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_18ScalesCode_Flag, FuncMeun);
            }

            saveSetting.Id = "Fresh_Money_Decimal";
            saveSetting.Name = "条码金额有效小数位数";
            saveSetting.Value = entity.Fresh_Money_Decimal;
            if (OldModel.Fresh_Money_Decimal != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_Money_Decimal, FuncMeun);
            }

            // The remaining scale-related flags use the same "1"/"0" mapping and write only on
            // change.
            saveSetting.Id = "Fresh_NeedWeighing_Flag";
            saveSetting.Name = "计件商品需要称重";
            saveSetting.Value = (entity.Fresh_NeedWeighing_Flag == 1) ? "1" : "0";
            if ((OldModel.Fresh_NeedWeighing_Flag == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_NeedWeighing_Flag == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Fresh_QuantityAccurate_Flag";
            saveSetting.Name = "计件商品以码上数量为准";
            saveSetting.Value = (entity.Fresh_QuantityAccurate_Flag == 1) ? "1" : "0";
            if ((OldModel.Fresh_QuantityAccurate_Flag == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_QuantityAccurate_Flag == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Fresh_QuantityChange_Flag";
            saveSetting.Name = "前台销售生鲜商品可以修改数量";
            saveSetting.Value = (entity.Fresh_QuantityChange_Flag == 1) ? "1" : "0";
            if ((OldModel.Fresh_QuantityChange_Flag == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_QuantityChange_Flag == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Fresh_SendScales_SpecialPrice";
            saveSetting.Name = "传称特价有效";
            saveSetting.Value = (entity.Fresh_SendScales_SpecialPrice == 1) ? "1" : "0";
            if ((OldModel.Fresh_SendScales_SpecialPrice == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_SendScales_SpecialPrice == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "Fresh_WeightOutCZ_Flag";
            saveSetting.Name = "生鲜商品称重时自动弹出凑整";
            saveSetting.Value = (entity.Fresh_WeightOutCZ_Flag == 1) ? "1" : "0";
            if ((OldModel.Fresh_WeightOutCZ_Flag == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.Fresh_WeightOutCZ_Flag == 1 ? "1" : "0", FuncMeun);
            }

            saveSetting.Id = "ScaleCode_18_CodePrice_Flag";
            saveSetting.Name = "18位生鲜码取条码上的价格";
            saveSetting.Value = (entity.ScaleCode_18_CodePrice_Flag == 1) ? "1" : "0";
            if ((OldModel.ScaleCode_18_CodePrice_Flag == 1 ? "1" : "0") != saveSetting.Value)
            {
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveSet(saveSetting);
                Share.InsertLog(saveSetting, OldModel.ScaleCode_18_CodePrice_Flag == 1 ? "1" : "0", FuncMeun);
            }


            //商品档案自定义列处理
            List<CustomProperty> Item_Cdrp = EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.GetCustomProperty(" and a.TableName = 'ItemProInfo' and a.Id like 'ItemProInfo%'");
            // First pass over the stored item properties. Each stored Id that is missing from the
            // submitted list is removed through deleteCustomProperty, and when the submitted list
            // is null or empty, every stored one is removed. Matching is by Id alone, so a
            // property renamed on the page keeps its Id and is updated below.
            if (Item_Cdrp != null && Item_Cdrp.Count > 0)
            {
                for (int i = 0; i < Item_Cdrp.Count; i++)
                {
                    CustomProperty old_item = Item_Cdrp[i];

                    if (entity.ItemCustomProperty != null && entity.ItemCustomProperty.Count > 0)
                    {
                        if (!entity.ItemCustomProperty.Exists(c => c.Id == old_item.Id))
                        {
                            deleteCustomProperty(old_item.Id);
                        }
                    }
                    else
                    {
                        deleteCustomProperty(old_item.Id);
                    }
                }
            }

            // Second pass, over the submitted list. A null Id marks a new property; any other Id
            // updates an existing one.
            if (entity.ItemCustomProperty != null && entity.ItemCustomProperty.Count > 0)
            {
                // The report column mappings for ItemProInfo are loaded once here. The update
                // branch matches them by ColCode.
                List<BaseColMapping> baseColMappings = EntityBiz<PelmeRa.Bll.ReportBaseColMappingBiz, BaseColMapping>.Proxy.ListByParams(new EntityParams() { OrderBy = "Id", SqlFilter = "a.TableCode='ItemProInfo'" });
                string TableName = "ItemProInfo";
                // OrderNum starts at the highest numeric suffix among the submitted Ids, or 0 when
                // no entry has an Id. For example, [ItemProInfo2, new, ItemProInfo5] starts at 5,
                // so the new entry becomes ItemProInfo6. Numbers that belonged only to deleted
                // properties are not counted.
                int OrderNum = entity.ItemCustomProperty.Where(c => c.Id != null).Select(c => BaseUtil.VarToInt(c.Id.Replace(TableName, ""))).DefaultIfEmpty(0).Max();
                for (int i = 0; i < entity.ItemCustomProperty.Count; i++)
                {
                    CustomProperty item = entity.ItemCustomProperty[i];
                    if (item.Id == null)
                    {
                        // A new property gets the next number, TableName, Id and IsNullAble 0. It
                        // is then inserted, its report mapping is inserted, and AddColumn is
                        // called, in that order.
                        OrderNum++;
                        item.TableName = TableName;
                        item.OrderNum = OrderNum;
                        item.Id = TableName + OrderNum.ToString();
                        item.IsNullAble = 0;
                        EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.Insert(item);

                        //报表可使用的自定义列
                        string _type = "";
                        // The report type follows DataType: "日期" maps to datetime, "数字" to
                        // decimal, and every other value, null included, to string.
                        if (item.DataType == "日期")
                        {
                            _type = "datetime";
                        }
                        else if (item.DataType == "数字")
                        {
                            _type = "decimal";
                        }
                        else
                        {
                            _type = "string";
                        }
                        // MapKey joins the table code with the full Id, so ItemProInfo6 gets the
                        // MapKey ItemProInfoItemProInfo6. deleteCustomProperty later passes this
                        // MapKey to ReportTableStrSqlBiz.DeleteCustomProperty.
                        BaseColMapping baseColMapping = new BaseColMapping()
                        {
                            ColCode = item.Id,
                            ColName = item.Name,
                            MapKey = "ItemProInfo" + item.Id,
                            TableCode = "ItemProInfo",
                            DbType = _type
                        };
                        EntityBiz<PelmeRa.Bll.ReportBaseColMappingBiz, BaseColMapping>.Proxy.Insert(baseColMapping);

                        EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.AddColumn(item);

                    }
                    else
                    {
                        // Existing Ids carry their number after the table name, so "ItemProInfo12"
                        // gives 12. OrderNum already starts at the highest such number in the
                        // submitted list, so a new property is numbered above all of them: with
                        // [new, ItemProInfo3] the new one becomes ItemProInfo4.
                        int _id = BaseUtil.VarToInt(item.Id.Replace(TableName, ""));
                        if (_id > OrderNum)
                        {
                            OrderNum = _id;
                        }
                        // The stored order number comes from the Id suffix, not from the position
                        // in the list, so reordering entries on the page does not renumber
                        // existing properties.
                        item.OrderNum = _id;
                        item.IsNullAble = 0;

                        // After UpdateInfo, only mappings whose ColCode equals this Id get the new
                        // name and type. A property without a mapping is updated without one.
                        EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.UpdateInfo(item);

                        //报表可使用的自定义列
                        foreach (BaseColMapping b in baseColMappings)
                        {
                            if (item.Id == b.ColCode)
                            {
                                b.ColName = item.Name;
                                if (item.DataType == "日期")
                                {
                                    b.DbType = "datetime";
                                }
                                else if (item.DataType == "数字")
                                {
                                    b.DbType = "decimal";
                                }
                                else
                                {
                                    b.DbType = "string";
                                }
                                EntityBiz<PelmeRa.Bll.ReportBaseColMappingBiz, BaseColMapping>.Proxy.Update(b);
                            }
                        }
                    }
                }
            }

            //门店档案自定义列处理
            List<CustomProperty> Env_Cdrp = EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.GetCustomProperty(" and a.TableName = 'BranchProInfo'");
            // Store properties go through the same deletion pass. Unlike items, there is no Id
            // prefix filter, so every stored BranchProInfo row is checked against the submitted
            // Ids.
            if (Env_Cdrp != null && Env_Cdrp.Count > 0)
            {
                for (int i = 0; i < Env_Cdrp.Count; i++)
                {
                    CustomProperty old_item = Env_Cdrp[i];

                    if (entity.BranchCustomProperty != null && entity.BranchCustomProperty.Count > 0)
                    {
                        if (!entity.BranchCustomProperty.Exists(c => c.Id == old_item.Id))
                        {
                            deleteCustomProperty(old_item.Id);
                        }
                    }
                    else
                    {
                        deleteCustomProperty(old_item.Id);
                    }
                }
            }
            // Mirrors the item property block, with BranchProInfo as table name and Id prefix.
            // With no existing Ids in the list, the third new store property becomes
            // "BranchProInfo3".
            if (entity.BranchCustomProperty != null && entity.BranchCustomProperty.Count > 0)
            {
                // Store mappings are loaded once, selected by TableCode BranchProInfo.
                List<BaseColMapping> baseColMappings = EntityBiz<PelmeRa.Bll.ReportBaseColMappingBiz, BaseColMapping>.Proxy.ListByParams(new EntityParams() { OrderBy = "Id", SqlFilter = "a.TableCode='BranchProInfo'" });
                string TableName = "BranchProInfo";
                // Example: [BranchProInfo1, new] starts OrderNum at 1, so the new property becomes
                // BranchProInfo2.
                int OrderNum = entity.BranchCustomProperty.Where(c => c.Id != null).Select(c => BaseUtil.VarToInt(c.Id.Replace(TableName, ""))).DefaultIfEmpty(0).Max();
                for (int i = 0; i < entity.BranchCustomProperty.Count; i++)
                {
                    CustomProperty item = entity.BranchCustomProperty[i];
                    if (item.Id == null)
                    {
                        OrderNum++;
                        item.TableName = TableName;
                        item.OrderNum = OrderNum;
                        item.Id = TableName + OrderNum.ToString();
                        item.IsNullAble = 0;
                        EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.Insert(item);

                        //报表可使用的自定义列
                        string _type = "";
                        if (item.DataType == "日期")
                        {
                            _type = "datetime";
                        }
                        else if (item.DataType == "数字")
                        {
                            _type = "decimal";
                        }
                        else
                        {
                            _type = "string";
                        }
                        // As with items, MapKey is the table code followed by the full Id, e.g.
                        // BranchProInfoBranchProInfo2.
                        BaseColMapping baseColMapping = new BaseColMapping()
                        {
                            ColCode = item.Id,
                            ColName = item.Name,
                            MapKey = "BranchProInfo" + item.Id,
                            TableCode = "BranchProInfo",
                            DbType = _type
                        };
                        EntityBiz<PelmeRa.Bll.ReportBaseColMappingBiz, BaseColMapping>.Proxy.Insert(baseColMapping);

                        EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.AddColumn(item);
                    }
                    else
                    {
                        // The Id suffix is the order number here too, so "BranchProInfo7" is saved
                        // with OrderNum 7.
                        int _id = BaseUtil.VarToInt(item.Id.Replace(TableName, ""));
                        if (_id > OrderNum)
                        {
                            OrderNum = _id;
                        }
                        item.OrderNum = _id;
                        item.IsNullAble = 0;

                        EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.UpdateInfo(item);

                        //报表可使用的自定义列
                        foreach (BaseColMapping b in baseColMappings)
                        {
                            if (item.Id == b.ColCode)
                            {
                                b.ColName = item.Name;
                                if (item.DataType == "日期")
                                {
                                    b.DbType = "datetime";
                                }
                                else if (item.DataType == "数字")
                                {
                                    b.DbType = "decimal";
                                }
                                else
                                {
                                    b.DbType = "string";
                                }
                                EntityBiz<PelmeRa.Bll.ReportBaseColMappingBiz, BaseColMapping>.Proxy.Update(b);
                            }

                        }
                    }
                }
            }


            // The caller receives the validation result, so a message set in OnValidate reaches
            // the page after the writes have run.
            return validResult;

        }

        #region 删除对应自定义属性
        /// <summary>
        /// Removes one custom property together with what depends on it: its report column
        /// mappings, the report SQL entries keyed by their MapKey, and every report setup whose
        /// SqlExpr refers to the Id. The mappings are read before DelRow runs.
        /// </summary>
        private void deleteCustomProperty(string Id)
        {
            CustomProperty item = EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.Load(Id);
            // Single quotes in the table name and Id are doubled before going into the quoted
            // filter text; an Id written as O'X appears as O''X.
            List<BaseColMapping> baseColMappings = EntityBiz<PelmeRa.Bll.ReportBaseColMappingBiz, BaseColMapping>.Proxy.ListByParams(new EntityParams()
            {
                OrderBy = "Id",
                SqlFilter = "a.TableCode='" + BaseUtil.VarToStr(item.TableName).Replace("'", "''") + "' and  a.ColCode='" + BaseUtil.VarToStr(item.Id).Replace("'", "''") + "'"
            });
            // The mappings and their report SQL entries are removed only when DelRow returns true.
            if (EntityBiz<PelmeRa.Bll.CustomPropertyBiz, CustomProperty>.Proxy.DelRow(Id))
            {
                foreach (BaseColMapping c in baseColMappings)
                {
                    EntityBiz<PelmeRa.Bll.ReportBaseColMappingBiz, BaseColMapping>.Proxy.Delete(c.Id.ToString());
                    EntityBiz<PelmeRa.Bll.ReportTableStrSqlBiz, ReportTableStrSql>.Proxy.DeleteCustomProperty(c.MapKey);
                }
            }
            // Report setups are removed whether or not DelRow succeeded. Any setup whose SqlExpr
            // contains the Id, not followed by a further digit, is deleted.
            EntityParams strSqlparas = new EntityParams();
            string sqlId = BaseUtil.VarToStr(Id).Replace("'", "''");
            // Example: for ItemProInfo1, an SqlExpr containing "ItemProInfo1," or ending in
            // "ItemProInfo1" matches, while one containing only "ItemProInfo12" does not.
            strSqlparas.SqlFilter = " (SqlExpr like '%" + sqlId + "[^0-9]%' or SqlExpr like '%" + sqlId + "')";
            List<SysReportSetup> PreportSetup = EntityBiz<SysReportSetupBiz, SysReportSetup>.Proxy.ListByParams(strSqlparas);
            foreach (SysReportSetup setup in PreportSetup)
            {
                EntityBiz<SysReportSetupBiz, SysReportSetup>.Proxy.Delete(setup.Id.ToString());
            }
        }
        #endregion

        #region 过账前数据验证
        /// <summary>
        /// 保存前做数据验证
        /// </summary>
        /// <param name="entity">视图模型</param>
        /// <returns></returns>
        protected ObjResult OnValidate(ViewBaseSetting entity)
        {
            // Starts as Failed and returns at the first check that fails, with its message. The
            // checks run in this order: default pickup enabled, scale mark, item code length,
            // class levels, then item and store custom properties. Nothing is written here.
            ObjResult result = new ObjResult();
            result.Status = (int)ResultEnumType.Failed;
            // The chosen default pickup method must itself be enabled. For example, PickUpType "2"
            // with Retail_PickUpType_Send false is rejected.
            if (entity.PickUpType == "0" && !entity.Retail_PickUpType_Now)
            {
                result.Msg = "商品可用提货方式：现场取货必须勾选。";
                return result;
            }
            if (entity.PickUpType == "1" && !entity.Retail_PickUpType_SelfTake)
            {
                result.Msg = "商品可用提货方式：货到自提必须勾选。";
                return result;
            }
            if (entity.PickUpType == "2" && !entity.Retail_PickUpType_Send)
            {
                result.Msg = "商品可用提货方式：仓库配送必须勾选。";
                return result;
            }
            if (entity.PickUpType == "3" && !entity.Retail_PickUpType_OurSelfSend)
            {
                result.Msg = "商品可用提货方式：本店配送必须勾选。";
                return result;
            }
            // The scale mark must be exactly two characters after VarToStr, and those characters
            // must pass int.TryParse. "2a" fails the second test and "215" fails the first.
            if (BaseUtil.VarToStr(entity.Fresh_BarCode_Mark).Length != 2)
            {
                result.Msg = "电子秤标识码为两位数字。";
                return result;
            }
            else
            {
                int outInt;
                if (!int.TryParse(entity.Fresh_BarCode_Mark, out outInt))
                {
                    result.Msg = "电子秤标识码为两位数字。";
                    return result;
                }
            }

            // These three values come from the stored settings, not from the submitted model, so a
            // region coding change made in this same request is not reflected in the checks below.
            int autoId_Length = EntityBiz<SysSettingBiz, SysSetting>.Proxy.getAutoId_Length();
            int region_LevelLength = EntityBiz<SysSettingBiz, SysSetting>.Proxy.getRegion_LevelLength();
            int region_Levels = EntityBiz<SysSettingBiz, SysSetting>.Proxy.getRegion_Levels();
            // The sequence length is limited only when automatic item codes are turned on.
            if (entity.Base_Item_AutoId == 1)
            {
                if (entity.Base_Item_AutId_Type == "0")
                {
                    // With prefix type "0", the room left is 20 minus class levels times per-level
                    // length, using the submitted values. For example, 3 levels of 2 digits leaves
                    // 14, so a sequence length of 15 is rejected. These values go through
                    // int.Parse, so text that is not an integer throws an exception instead of
                    // producing a message.
                    int itemcls_Levels = int.Parse(entity.Base_ItemCls_Levels);
                    int itemcls_LevelLength = int.Parse(entity.Base_ItemCls_LevelLength);

                    int itemLength = ((20 - itemcls_Levels * itemcls_LevelLength));
                    if (itemLength < int.Parse(entity.Base_Item_AutoId_Length))
                    {
                        result.Msg = "商品编码顺序号不能大于" + itemLength.ToString() + "。";
                        return result;
                    }
                }
                else
                {
                    // For any other prefix type, the room left is 20 minus the stored prefix
                    // length and the stored region code length. For example, a prefix of 4 with 3
                    // region levels of 2 digits leaves 10. A sequence length of "0" skips both
                    // checks; otherwise a room of 0 gets its own message, and a longer sequence is
                    // rejected.
                    int itemLength = ((20 - autoId_Length - region_LevelLength * region_Levels));
                    if (entity.Base_Item_AutoId_Length != "0")
                    {
                        if (itemLength == 0)
                        {
                            result.Msg = "前缀供应商编码+位数已达到编码位数上限，商品编码顺序号只能为0。";
                            return result;
                        }
                        if (int.Parse(entity.Base_Item_AutoId_Length) > itemLength)
                        {
                            result.Msg = "商品编码顺序号不能大于" + itemLength.ToString() + "。";
                            return result;
                        }
                    }
                }
            }
            // Once IsnotItem reports a count above zero, item class levels may only grow. The
            // stored and submitted level counts both go through VarToInt before they are compared.
            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.IsnotItem() > 0)
            {
                string ItCls_level = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_ItemCls_Levels", user.OrganNo).Value;
                string Go=entity.Base_ItemCls_Levels;

                if (BaseUtil.VarToInt(ItCls_level) != BaseUtil.VarToInt(Go))
                {
                    if (BaseUtil.VarToInt(Go) < BaseUtil.VarToInt(ItCls_level))
                    {
                        result.Msg = "商品档案中已存在数据，商品类别级数只能改大不能改小。";
                        return result;
                    }
                    // Raising the levels while the stored bottom-class rule is "1" is still
                    // allowed. Status becomes Content with a reminder message, and checking
                    // continues.
                    if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Base_Item_BottomClsId", user.OrganNo).Value == "1")
                    {
                        result.Status = (int)ResultEnumType.Content; ;
                        result.Msg = "请在增加类别级数后，将商品挂到未级类别，否则可能导致报表统计错误。";
                    }
                }
            }

            // Item and store custom properties follow the same rules: every Name non-empty, every
            // MaxLength above 0, and no two Names equal.
            if (entity.ItemCustomProperty != null && entity.ItemCustomProperty.Count > 0)
            {
                if (entity.ItemCustomProperty.Exists(p => string.IsNullOrEmpty(p.Name)))
                {
                    result.Msg = "自定义属性名称不能为空。";
                    return result;
                }
                if (entity.ItemCustomProperty.Exists(p => p.MaxLength <= 0))
                {
                    result.Msg = "自定义属性长度不能为空且必须大于0。";
                    return result;
                }

                // Distinct over an anonymous type that holds only Name compares names with
                // ordinary string equality, so "Size" and "size" count as different names.
                if (entity.ItemCustomProperty.Count != entity.ItemCustomProperty.Select(x => new { x.Name }).Distinct().Count())
                {
                    result.Msg = "自定义属性名称不能重复设置。";
                    return result;
                }
            }
            if (entity.BranchCustomProperty != null && entity.BranchCustomProperty.Count > 0)
            {
                if (entity.BranchCustomProperty.Exists(p => string.IsNullOrEmpty(p.Name)))
                {
                    result.Msg = "自定义属性名称不能为空。";
                    return result;
                }
                if (entity.BranchCustomProperty.Exists(p => p.MaxLength <= 0))
                {
                    result.Msg = "自定义属性长度不能为空且必须大于0。";
                    return result;
                }

                if (entity.BranchCustomProperty.Count != entity.BranchCustomProperty.Select(x => new { x.Name }).Distinct().Count())
                {
                    result.Msg = "自定义属性名称不能重复设置。";
                    return result;
                }
            }

            // Only a Failed status is promoted to Success here; a Content status set above is
            // returned unchanged.
            if (result.Status == (int)ResultEnumType.Failed)
            {
                result.Status = (int)ResultEnumType.Success;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// The session user for the current request, read from Sess.User on each access. Its
        /// OrganNo scopes every LoadByKey call in this controller.
        /// </summary>
        public SessUser user
        {
            get
            {
                return Sess.User;
            }
        }
    }
}
